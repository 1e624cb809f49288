using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class ItemSkillTests
    {
        /// <summary>The stage on a save whose tutorials are done (the tower popup's too), with what the setup saves, its start-of-game panels closed.</summary>
        private static Play Stage(string scene, Action setup = null, string data = null)
        {
            // The flag keeps the tower tutorial popup away; 4 seconds covers the missions panel,
            // which closes itself.
            return Play.Saved(scene, () => { PlayerPrefs.SetInt("tutorial_popup_show", 1); if (setup != null) setup(); }, data).Then("wait 4");
        }

        /// <summary>The item inventory as ItemManager saves it: undo, constructor, cleaner, vaccine.</summary>
        private static void Items(int undo, int constructor, int cleaner, int vaccine)
        {
            Utility.saveDictionary("item.inventory", new Dictionary<EItemType, int>
                { { EItemType.Item_Undo, undo }, { EItemType.Item_Constructor, constructor }, { EItemType.Item_Cleaner, cleaner }, { EItemType.Item_Vaccine, vaccine } });
        }

        /// <summary>Marks the stage's first three missions done, so that no mission reward pauses the game.</summary>
        private static void MissionsDone(int stage)
        {
            Dictionary<string, UserMissionData> done = new Dictionary<string, UserMissionData>();
            for (int i = 0; i < 3; i++)
                done[stage + "-" + i] = new UserMissionData { key = stage + "-" + i, stageIndex = stage, missionIndex = i, value = 5 };
            // Mission keys are "stage-index", e.g. "2-0" to "2-2" for the Market; 5 is saved as
            // each one's value.
            Utility.saveValue("user_mission_data_log_v_1.1.0", done);
        }

        private const string Undo = "click Undo/ItemButton.OnItemUseButtonClicked";
        private const string Constructor = "click Constructor/ItemButton.OnItemUseButtonClicked";
        private const string Cleaner = "click Cleaner/ItemButton.OnItemUseButtonClicked";
        private const string Vaccine = "click Vaccine/ItemButton.OnItemUseButtonClicked";
        private const string Hammer = "click Hammer/ItemButton.OnItemUseButtonClicked";

        private static string Skill(string name) { return "click " + name + "/SkillButton.OnUseSkillButtonClicked"; }

        /// <summary>Plays on, a quarter second at a time, until the screen shows the text (at most the seconds given); returns the last screen.</summary>
        private static string Until(Play play, string text, float seconds) { return Play.Until(play, seconds, s => s.Contains(text)); }

        // ---------- the jobs ----------

        [Fact]
        public void UndoPutsTheBoardBackAsBeforeEachMoveUsingOneUndoEach()
        {
            Play play = Stage("Game_Stage02", () => { Archive("02", "2 . . . / 4 . . . / . 8 . . / . . 2 ."); Items(3, 0, 0, 0); });
            string start = play.Do("show");
            Assert.Contains("items Undo 3 off ·", start); // no move yet to undo
            string first = play.Do("swipe right", "wait 1", "show");
            string second = play.Do("swipe left", "wait 1", "show");
            // The two moves must leave different boards, or the undo steps below could not be told
            // apart.
            Assert.NotEqual(Board(first), Board(second));

            string back = play.Do(Undo, "wait 0.5", "show");
            Assert.Equal(Board(first), Board(back));
            // One undo is spent and one move is still to undo, so the button stays on.
            Assert.Contains("items Undo 2 ·", back);
            back = play.Do(Undo, "wait 0.5", "show");
            Assert.Equal(Board(start), Board(back));
            // Back at the start there is nothing left to undo, so the button is off with one undo
            // to spare.
            Assert.Contains("items Undo 1 off ·", back);

            // Nothing left to undo: the button takes no touch and the undo stays.
            Assert.Contains("button Item_Undo is off", play.Do(Undo));
            Assert.Contains("items Undo 1 off ·", play.Do("show"));
        }

        [Fact]
        public void CleanerClearsTheLowTowersAndVaccineTheZombieBlocksEachUsingOne()
        {
            Play play = Stage("Game_Stage02", () => { Archive("02", "2 4 . . / -2 8 . . / 16 -4 . . / 2 . . ."); Items(0, 0, 2, 2); });
            string cleaned = play.Do(Cleaner, "wait 0.5", "show");
            // The cleaner takes the 2s and the 4; the zombie blocks, the 8 and the 16 stay.
            Assert.Equal(". . . . / -2 8 . . / 16 -4 . . / . . . .", Board(cleaned));
            Assert.Contains("Cleaner 1 off · Vaccine 2 ·", cleaned); // no low tower left to clear

            string vaccinated = play.Do(Vaccine, "wait 0.5", "show");
            // The vaccine takes the zombie blocks, -2 and -4.
            Assert.Equal(". . . . / . 8 . . / 16 . . . / . . . .", Board(vaccinated));
            Assert.Contains("Cleaner 1 off · Vaccine 1 off ·", vaccinated);
            // The count is saved as soon as it is spent: two less one.
            Assert.Equal(1, Utility.loadDictionary<EItemType, int>("item.inventory")[EItemType.Item_Vaccine]);
        }

        [Fact]
        public void ConstructorAndHammerPickATowerToUpgradeOrDestroyAndCancelKeepsTheItem()
        {
            // The hammer comes from the game's archive, not from the saved inventory.
            Play play = Stage("Game_Stage02", () => { Archive("02", ". . . . / -2 8 . . / 16 . . . / . . . .", a => a.hammer = 1); Items(0, 1, 0, 0); });
            string select = play.Do(Constructor, "show");
            Assert.Contains("select Constructor: tap a tower", select);
            Assert.DoesNotContain("items ", select); // the item and skill bars make way for the tower choice
            Assert.Contains("Tutorial/itemDescLabel: Pick a tower to upgrade it.", select);

            // A zombie block or an empty tile is no tower to upgrade; a swipe does nothing while choosing.
            string still = play.Do("tap Tile(0,2)", "tap Tile(3,3)", "swipe right", "wait 0.5", "show");
            Assert.Contains("select Constructor", still);
            Assert.Equal(". . . . / -2 8 . . / 16 . . . / . . . .", Board(still));

            string upgraded = play.Do("tap Tile(1,2)", "wait 1", "show");
            // Tile(1,2) is the 8; the upgrade doubles it to 16 in place.
            Assert.Equal(". . . . / -2 16 . . / 16 . . . / . . . .", Board(upgraded));
            Assert.DoesNotContain("select", upgraded);
            Assert.Contains("items Undo 0 · Constructor 0 off ·", upgraded); // the upgrade can be undone

            string cancelled = play.Do(Hammer, "click ItemTowerSelectUI.OnCancelButtonClicked", "show");
            Assert.DoesNotContain("select", cancelled);
            Assert.Contains("Hammer 1", cancelled);

            // Tile(0,1) is the 16 in the left column.
            string smashed = play.Do(Hammer, "tap Tile(0,1)", "wait 1", "show");
            Assert.Equal(". . . . / -2 16 . . / . . . . / . . . .", Board(smashed));
            Assert.Contains("Hammer 0 off", smashed);
        }

        [Fact]
        public void AnItemWithNoneLeftOpensTheStoreCountsAreKeptAndPurchasesAddToThem()
        {
            Play play = Stage("Game_Stage02", () => { Archive("02", "2 . . . / . 8 . . / . . . . / . . . ."); Items(1, 0, 0, 0); });
            // With no constructor left, the click opens the store instead of the tower choice.
            string store = play.Do(Constructor, "show");
            Assert.Contains("popup StorePopup", store);
            Assert.Contains("items Undo 1 off · Constructor 0 ·", store);
            // This spends the last undo, so 0 is what the next run loads.
            play.Do("click StorePopup.OnCloseButtonClicked", "swipe right", "wait 1", Undo, "wait 0.5");

            // The next run finds the undo spent; a purchase in the map's store adds to it.
            play = new Play("Map", play.Data);
            // One approval for each purchase clicked below.
            Store.ApproveNextPurchaseForTest("item_undo_5");
            Store.ApproveNextPurchaseForTest("item_all_3");
            play.Do("click MapSceneManager.OnStoreButtonClicked", "click item_undo_5/IapPurchaseButton.OnPurchaseButtonClicked",
                "click MapSceneManager.OnStoreButtonClicked", "click item_all_3/IapPurchaseButton.OnPurchaseButtonClicked");
            string stage = play.Do("scene Game_Stage02", "wait 4", "show");
            // Undo 0 + 5 + 3 = 8; the others 0 + 3. The hammer stays 0, as neither purchase adds
            // to it.
            Assert.Contains("items Undo 8 off · Constructor 3 · Cleaner 3 · Vaccine 3 off · Hammer 0 off", stage);
        }

        [Fact]
        public void SkillsBuyTheirNextLevelWithCoinsGreyOutBelowThePriceAndStopAtTheTop()
        {
            Play play = Stage("Game_Stage01", () => { Archive("01", "2 . . . / . . . . / . . . . / . . . 256"); PlayerPrefs.SetInt("GameCoin", 2000); });
            Assert.Contains("skills TowerDamage lv0 price 50 · TowerCriticalHit lv0 price 60 · AttackRange lv0 price 80 · RepairWall lv0 price 50 · ClearZombie lv0 price 100",
                play.Do("show"));

            string range = "";
            for (int i = 0; i < 5; i++) range = play.Do(Skill("Range"), "show");
            // Each Range level costs 80 times the level it buys: 1,200 spent of the 2,000.
            Assert.Contains("coins 800", range); // 80 + 160 + 240 + 320 + 400
            Assert.Contains("AttackRange lv5 top off", range);
            // At the top the button takes no touch, whatever the coins.
            Assert.Contains("button Skill_AttackRange is off", play.Do(Skill("Range")));

            string damage = "";
            for (int i = 0; i < 5; i++) damage = play.Do(Skill("Damage"), "show");
            // 800 less 750 for five Damage levels.
            Assert.Contains("coins 50", damage); // 50 + 100 + 150 + 200 + 250
            // Damage does not top out at lv5 as Range does: its next level costs 300 and is greyed
            // only for want of coins. RepairWall at 50 stays on with exactly 50 coins.
            Assert.Contains("skills TowerDamage lv5 price 300 off · TowerCriticalHit lv0 price 60 off · AttackRange lv5 top off · RepairWall lv0 price 50 · ClearZombie lv0 price 100 off",
                damage);
            Assert.Contains("button Skill_TowerCriticalHit is off", play.Do(Skill("CriticalHit")));
            // The refused click spent nothing.
            Assert.Equal(50, PlayerPrefs.GetInt("GameCoin"));
        }

        [Fact]
        public void CoinsComeWithKillsAndCombosAndAreKeptAcrossRuns()
        {
            // Three swipes, each merging more than the last (4, 8, 16): the second combo pays a coin.
            Play play = Stage("Game_Stage02", () => Archive("02", "2 2 . 8 / 4 . . . / . . . . / . . . ."));
            string combo = play.Do("swipe left", "wait 1", "swipe up", "wait 1", "swipe right", "wait 1", "show");
            Assert.Contains("comboCount = 2", combo);
            Assert.Contains("coins 1 ·", combo);

            // The wall's zombies, each shot by the 256 beside the wall: 5 coins a kill.
            play = Stage("Game_Stage01", () => { Archive("01", "2 . . . / . . . . / . . . . / . . . 256", a => a.totalTurns = 4); PlayerPrefs.SetInt("GameCoin", 10); });
            play.Do("swipe down");
            // Two kills: 10 + 2 × 5 = 20 coins.
            Assert.Contains("hud score 20 (best 0) · coins 20 ·", Until(play, "hud score 20 ", 25f));

            // A Plaza game between, which shows no coins, leaves them as they were.
            Stage("Game_Stage00", null, play.Data).Do("swipe left", "wait 1");
            Assert.Contains("coins 20 ·", Stage("Game_Stage02", null, play.Data).Do("show"));
        }

        [Fact]
        public void TheScoreAndTheBestsAreKeptPerStageAndShownOnTheMap()
        {
            // One move merges the 2s, calls the third wave and leaves the board stuck; giving up ends the game.
            Play play = Stage("Game_Stage02", () =>
            {
                // The 2 + 2 merge brings the score from 700 to 704; the 16 turns saved become 17
                // with this move.
                Archive("02", "2 2 8 16 / 8 16 8 16 / 16 8 16 8 / 8 16 8 16", a => { a.score = 700; a.waveIndex = 2; a.totalTurns = 16; });
                // Unlocked here so that the map lists the Market as open.
                Singleton<UserDataTrackingManager>.Instance.UnlockMode(EGameMode.Stage_02);
            });
            Assert.Contains("hud score 704 (best 0)", play.Do("swipe left", "wait 1", "show"));
            Assert.Contains("popup GameAlertPopup", play.Do("swipe up", "show"));
            play.Do("click GameAlertPopup.OnOkButtonClicked", "wait 0.5", "swipe up", "click GameGiveUpPopup.OnOkButtonClicked");
            Assert.Contains("Result/Title: Game Over", Until(play, "popup GameOverPopup", 25f));

            // The bests as the game ended: the score, the last wave called (counted from 0), the highest tower, the turns.
            string map = play.Do("click GameOverPopup.OnGoMainButtonClicked", "wait 3", "show");
            Assert.Contains("== scene Map ==", map);
            Assert.Contains("Stage_02/Score/MaxScore: 704", map);
            Assert.Contains("Stage_02/Score/MaxWave: 2", map);
            Assert.Contains("stage Stage_02: unlocked, max tower 16", map);
            Assert.Equal(17, PlayerPrefs.GetInt("max_turn_score_stage_02"));

            // Stage by stage: the next game of the Market starts from its best, the Wall Gate's is its own.
            Assert.Contains("hud score 0 (best 704)", play.Do("scene Game_Stage02", "wait 4", "show"));
            Assert.Contains("hud score 0 (best 0)", play.Do("scene Game_Stage01", "wait 4", "show"));
        }

        // ---------- the rules and branches they rest on ----------

        [Fact]
        public void DamageAndCriticalLevelsMakeTheTowersShotsHarder()
        {
            // The value is static and shared, so it is kept and restored in finally.
            float chance = PassiveData.CRITICAL_CHANCE;
            try
            {
                // The 256 beside the wall shoots for 36; two damage levels make it 36 x 1.2.
                Play play = Stage("Game_Stage01", () => { Archive("01", "2 . . . / . . . . / . . . . / . . . 256"); PlayerPrefs.SetInt("GameCoin", 500); });
                PassiveData.CRITICAL_CHANCE = 0f;
                play.Do(Skill("Damage"), Skill("Damage"), "click GameManager.OnZombieWaveButtonClicked");
                // 36 × 1.2 = 43.2, shown as 43.
                Assert.Contains("normalDamageLabelPrefab: 43", Until(play, "normalDamageLabelPrefab", 15f));
                // With the chance at 0, no critical hit comes through the whole wave, up to the
                // next call.
                Assert.DoesNotContain("criticalDamageLabelPrefab", Until(play, "call ready", 30f));

                // Every hit critical from now: a critical level makes it x 2.2 on top.
                PassiveData.CRITICAL_CHANCE = 100f;
                play.Do(Skill("CriticalHit"), "click GameManager.OnZombieWaveButtonClicked");
                // 36 × 1.2 × 2.2 = 95.04, shown as 95.
                Assert.Contains("criticalDamageLabelPrefab: 95", Until(play, "criticalDamageLabelPrefab", 15f));
            }
            finally
            {
                PassiveData.CRITICAL_CHANCE = chance;
            }
        }

        [Fact]
        public void RepairWallMendsTheWallAndClearZombieSendsTheTrucksThatPayNoCoins()
        {
            // 150 coins pay for RepairWall (50) and ClearZombie (100) exactly; the fifth turn
            // comes with the next swipe.
            Play play = Stage("Game_Stage01", () => { Archive("01", "2 4 . . / . . . . / . . . . / . . . .", a => { a.totalTurns = 4; a.wallHp = 5; }); PlayerPrefs.SetInt("GameCoin", 150); });
            string repaired = play.Do(Skill("RepairWall"), "show");
            Assert.Contains("coins 100 ·", repaired);
            Assert.Contains("wall 7/10", repaired); // 20% of the wall's 10

            string outside = play.Do("swipe right", "wait 3", "show");
            // Two zombies are outside the wall, both alive before the trucks.
            Assert.Equal(2, outside.Split('\n').Count(l => l.StartsWith("zombie ") && l.EndsWith(" live")));
            string trucks = play.Do(Skill("ClearZombie"), "wait 0.5", "show");
            Assert.Equal(2, trucks.Split('\n').Count(l => l.StartsWith("war truck at ")));
            string cleared = play.Do("wait 4", "show");
            Assert.DoesNotContain("zombie ", cleared);
            Assert.DoesNotContain("war truck", cleared);
            // The two kills raise the score to 20, but the trucks' kills pay no coins: still 0.
            Assert.Contains("hud score 20 (best 0) · coins 0 ·", cleared);
        }

        [Fact]
        public void AGoldZombiePaysACoinForEveryHitAndTakesNoDamage()
        {
            // The Market's sixteenth wave brings the gold wave after it; the missions that would pause the game are done.
            Play play = Stage("Game_Stage02", () =>
            {
                Archive("02", "2 . . 256 / . . . 256 / . . . . / . . . .", a => a.waveIndex = 16);
                MissionsDone(2);
            });
            play.Do("click GameManager.OnZombieWaveButtonClicked", "wait 3");
            // This waits until the first wave has no zombie alive and the next call is ready; the
            // coins then are the baseline.
            int before = Coins(Play.Until(play, 40f, s => !s.Contains(" live") && s.Contains("call ready")));

            string gold = play.Do("click GameManager.OnZombieWaveButtonClicked", "wait 8", "show");
            // Caged zombies are left out; every other one is gold at full health.
            string[] golds = gold.Split('\n').Where(l => l.StartsWith("zombie ") && !l.EndsWith(" caged")).ToArray();
            Assert.NotEmpty(golds);
            Assert.All(golds, l => Assert.StartsWith("zombie Zombie_Gold hp 100/100 at ", l));
            int hits = gold.Split('\n').Count(l => l == "添加金币1"); // CoinManager.AddCoin's log, one a hit
            Assert.True(hits > 0);
            // One coin per hit, and no other coins during this wave.
            Assert.Equal(before + hits, Coins(gold));
        }

        [Fact]
        public void AKilledZombieCarryingAHammerGivesItForThisGameOnly()
        {
            // The Market's third wave brings a hammer zombie past the two 256s.
            Play play = Stage("Game_Stage02", () => { Archive("02", "2 . . 256 / . . . 256 / . . . . / . . . .", a => a.waveIndex = 2); MissionsDone(2); });
            Assert.Contains("Hammer 0 off", play.Do("show"));
            play.Do("click GameManager.OnZombieWaveButtonClicked");
            // Only the items line is checked.
            Assert.Contains("· Hammer 1", Line(Until(play, "· Hammer 1", 25f), "items "));

            // Unlike the other items, the hammer is not kept for the next game.
            Assert.Contains("· Hammer 0 off", Stage("Game_Stage02", null, play.Data).Do("show"));
        }
    }
}
