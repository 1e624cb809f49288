using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    /// <summary>
    /// Each test starts a game or map scene from a prepared save and checks missions, rewards,
    /// passives, achievements and tutorials through the "show" text.
    /// </summary>
    public class MissionTutorialTests
    {
        /// <summary>A save whose tutorials (the stages', the map's, the tower popup's) are done, with what the setup saves, then the scene loaded.</summary>
        private static Play Load(string scene, Action setup = null, string data = null)
        {
            // tutorial_popup_show is set before the caller's setup, so a setup can still overwrite
            // it. The extra second lets the scene settle before the first command.
            return Play.Saved(scene, () => { PlayerPrefs.SetInt("tutorial_popup_show", 1); if (setup != null) setup(); }, data).Then("wait 1");
        }

        /// <summary>Saves the player's missions as MissionManager keeps them: "stage-index=value" (complete once the value reaches the mission's).</summary>
        private static void Missions(params string[] missions)
        {
            // The whole saved mission dictionary is replaced. Missions not listed start from
            // nothing.
            Dictionary<string, UserMissionData> saved = new Dictionary<string, UserMissionData>();
            foreach (string m in missions)
            {
                // "0-1=1" gives key "0-1", stageIndex 0, missionIndex 1 and value 1. An entry
                // without '=' or with a non-number throws. A repeated key keeps the last value.
                string[] kv = m.Split('='), si = kv[0].Split('-');
                saved[kv[0]] = new UserMissionData { key = kv[0], stageIndex = int.Parse(si[0]), missionIndex = int.Parse(si[1]), value = int.Parse(kv[1]) };
            }
            Utility.saveValue("user_mission_data_log_v_1.1.0", saved);
        }

        /// <summary>The mission list's rows as it shows them: "number title · reward · progress".</summary>
        private static string[] ListRows(string show)
        {
            // A row starts at each missionNoLabel line. The first matching line must be one, or
            // rows[rows.Count - 1] throws on an empty list.
            List<string> rows = new List<string>();
            foreach (string l in show.Split('\n').Where(l => l.StartsWith("label ") && l.Contains("/missionObjectSample/")))
            {
                // The text is whatever follows the first ": ", so a label text may itself contain
                // colons.
                string text = l.Substring(l.IndexOf(": ") + 2);
                // Labels join in the order "show" prints them: "3", "Build a tower of 16", "Opens
                // the Market", "0/1" become "3 Build a tower of 16 · Opens the Market · 0/1".
                if (l.Contains("/missionNoLabel:")) rows.Add(text);
                else rows[rows.Count - 1] += (l.Contains("/missionTitleLabel:") ? " " : " · ") + text;
            }
            return rows.ToArray();
        }

        /// <summary>The achievements reported to the platform, in order.</summary>
        private static string[] Achievements(string output)
        {
            // In "[social] playgames: achievement google.create_tower_256 progress 100", token 3
            // is the achievement id. Leaderboard lines do not start with this prefix and are left
            // out.
            return output.Split('\n').Where(l => l.StartsWith("[social] playgames: achievement ")).Select(l => l.Split(' ')[3]).ToArray();
        }

        // ---------- the jobs ----------

        [Fact]
        public void PlayingMovesTheMissionsOnACompletedOneShowsItsBannerAndRewardAndTheNextTakesItsPlace()
        {
            // Three merges done in an earlier game; this swipe makes two more, one of them an 8.
            Play play = Load("Game_Stage00", () => { Missions("0-0=3"); Archive("00", "4 4 . . / 2 2 . . / . . . . / . . . ."); });
            // The swipe makes an 8 and a 4: two merges on top of the three saved, 3 + 2 = 5 of 5.
            // The 8 also completes the tower-of-8 mission.
            string banner = play.Do("wait 3", "swipe left", "wait 1", "show");
            Assert.Contains("MissionDialogs/completedMissionObjectSample/titleLabel: Mission Complete", banner);
            Assert.Contains("MissionDialogs/completedMissionObjectSample/missionTitleLabel: 1. Merge towers 5 times", banner);
            Assert.Contains("MissionDialogs/completedMissionObjectSample/progressLabel: 5/5", banner);

            // The reward card pauses the game; its OK grants the item. Then the second mission's card, a passive.
            string card = play.Do("wait 1.5", "show");
            Assert.Contains("popup MissionRewardUI", card);
            Assert.Contains("missionRewardUIPrefab/descriptionLabel: Undo x1", card);
            Assert.Contains("missionRewardUIPrefab/afterLabel: x1", card);
            Assert.True(Time.timeScale < 0.001f);
            string second = play.Do("click MissionRewardUI.OnOkButtonClocked", "wait 4", "show");
            Assert.Contains("Items/Item_Undo/Count: 1", second);
            Assert.Contains("missionRewardUIPrefab/descriptionLabel: Tower range +10%", second);
            Assert.Contains("missionRewardUIPrefab/afterLabel: 110%", second);

            // The mission after the three in play comes in with its own banner.
            string next = play.Do("click MissionRewardUI.OnOkButtonClocked", "wait 4.5", "show");
            Assert.DoesNotContain("popup MissionRewardUI", next);
            Assert.Contains("completedMissionObjectSample/titleLabel: New Mission", next);
            Assert.Contains("completedMissionObjectSample/missionTitleLabel: 4. Make a combo of 2", next);
            Assert.Equal(1f, Time.timeScale);

            // Kept across runs: the next game's panel shows the missions after them. The 16's reward opens the next stage.
            Play again = Load("Game_Stage00", () => Archive("00", "8 8 . . / . . . . / . . . . / . . . ."), play.Data);
            string panel = again.Do("show");
            Assert.Contains("popup Mission", panel);
            Assert.Contains("Mission/Mission0/Title: 3. Build a tower of 16", panel);
            Assert.Contains("Mission/Mission1/Title: 4. Make a combo of 2", panel);
            Assert.Contains("Mission/Mission2/Title: 5. Use the constructor", panel);
            Assert.Contains("Items/Item_Undo/Count: 1", panel);
            Assert.Contains("missionRewardUIPrefab/descriptionLabel: Opens the Market", again.Do("wait 3", "swipe left", "wait 2.5", "show"));
            // The Market's reward only queues the stage here. The map shows the unlock on its next
            // visit.
            Assert.Equal(new List<string> { "Stage_02" }, Utility.loadList<string>("unlock_waiting_mode_list"));
        }

        [Fact]
        public void TheMissionsPanelAndTheMissionListShowTheStagesMissionsAndTheMapsBarAgreesWithTheGames()
        {
            // With missions 1 and 2 complete, progress is 2 of 5 and the bar reads 2 / 5 = 0.40.
            Play play = Load("Game_Stage00", () => Missions("0-0=5", "0-1=1"));

            // The panel shows itself as the game starts: the three missions in play, the stage's progress, the towers' stats.
            string panel = play.Do("show");
            Assert.Contains("popup Mission", panel);
            Assert.Contains("Mission/Mission0/Title: 3. Build a tower of 16", panel);
            Assert.Contains("Mission/Mission0/Progress: 0/1", panel);
            Assert.Contains("Mission/Mission2/Title: 5. Use the constructor", panel);
            Assert.Contains("Mission/totalMissionProgressObject/progressLabel: 2/5", panel);
            Assert.Contains("bar UI Root/Mission/totalMissionProgressObject/progressBar: 0.40", panel);
            // The 110% comes from mission 2's +10% range reward, which is already saved.
            Assert.Contains("Mission/Stats/Tower_Attack_Range/labelValue: 110%", panel);
            // Shown at game start, the panel hides itself within 3 s. Opened from its button, it
            // stays and pauses the game until OK.
            Assert.DoesNotContain("Mission/Mission", play.Do("wait 3", "show"));

            // Its button opens it until OK; from it the list: the missions in play first, then the ones done.
            Assert.Contains("Mission/Mission1/Title: 4. Make a combo of 2", play.Do("click GameManager.OnCurrentMissionButtonClicked", "wait 1", "show"));
            Assert.True(Time.timeScale < 0.001f);
            string list = play.Do("click CurrentMissionUI.OnShowTotalMissionButtonClicked", "wait 1", "show");
            Assert.Contains("popup MissionListPopup", list);
            // Missions still in play come first, then the finished ones, each group in mission
            // order.
            Assert.Equal(new[]
            {
                "3 Build a tower of 16 · Opens the Market · 0/1",
                "4 Make a combo of 2 · Cleaner x1 · 0/1",
                "5 Use the constructor · Constructor x1 · 0/1",
                "1 Merge towers 5 times · Undo x1 · 5/5",
                "2 Build a tower of 8 · Tower range +10% · 1/1",
            }, ListRows(list));
            Assert.DoesNotContain("MissionListPopup", play.Do("click MissionListPopup.OnOkButtonClicked", "wait 0.5", "show"));

            // The map counts the same missions done for the stage.
            string map = play.Do("scene Map", "wait 1", "show");
            Assert.Contains("Stage_00/Score/MissionProgress/Label: 2/5", map);
            Assert.Contains("bar UI Root/Map/ScrollView/Stage_00/Score/MissionProgress/Bar: 0.40", map);
        }

        [Fact]
        public void TheMissionsPanelClosedWhileItSlidesInLeavesTheGameRunning()
        {
            // Closing the panel 0.2 s after opening, while it still slides in, must not leave the
            // game paused.
            Play play = Load("Game_Stage02");
            play.Do("wait 3", "click GameManager.OnCurrentMissionButtonClicked", "wait 0.2", "click CurrentMissionUI.OnOkButtonClicked", "wait 1");
            Assert.Equal(1f, Time.timeScale);
            Assert.DoesNotContain("popup Mission", play.Do("show"));
        }

        [Fact]
        public void UnlockedPassivesApplyInPlayAndShowOnTheMapEnabledOnceTheirConditionIsBuilt()
        {
            // The Plaza's tower-of-8 mission gave +10% range; the Market's first two are done, its third (a zombie block destroyed) unlocks the slow.
            Play play = Load("Game_Stage02", () =>
            {
                Missions("0-1=1", "2-0=5", "2-1=1");
                // A -2 tile is a zombie block. One swipe left merges the 16s into a 32 and lets
                // the 2 meet the block, so both events land in the same move.
                Archive("02", "16 16 . . / 2 -2 . . / . . . . / . 8 . .");
            });
            play.Do("wait 3");
            string held = play.Do("hold Tile(1,0)", "wait 1.2", "show", "release");
            // 1.65 is the held tower's range with the saved +10% range already applied.
            Assert.Contains("range Tile(1,0) 1.65", held);
            Assert.Contains("TowerInfo/Values: Guard Post / 8 / 5 / 1s / 16m", held);

            // A 32 tower and the zombie block's end in one swipe: the slow is unlocked and, with its 32 standing, enabled.
            string card = play.Do("swipe left", "wait 3", "show");
            Assert.Contains("missionRewardUIPrefab/descriptionLabel: Towers slow zombies once a 32 tower stands", card);
            // The slow is enabled at once because the 32 that meets its condition stands on the
            // board when it unlocks.
            Assert.True(PassiveData.SLOW_ENABLED);
            play.Do("click MissionRewardUI.OnOkButtonClocked", "wait 1");

            string map = play.Do("scene Map", "wait 1", "show");
            Assert.Contains("passive unlock_slow: Enabled", map);
            Assert.Contains("passive attack_range: Unlocked", map);
            Assert.Contains("passive gold_zombie_chance: Unlocked", map);
            Assert.Contains("passive unlock_splash: Locked", map);
        }

        [Fact]
        public void AClearedStageAndABigTowerAreReportedAsAchievementsTheBestScoreGoesToTheLeaderboardAndTheOptionPopupReachesThem()
        {
            // The restored score is 1000, and merging the 128s adds 256: 1000 + 256 = 1256 on the
            // leaderboard.
            Play play = Load("Game_Stage00", () => Archive("00", "128 128 . . / . . . . / . . . . / . . . .", a => a.score = 1000));
            string buttons = play.Do("wait 3", "click GameManager.OnOptionButtonClicked", "click OptionPopup.OnAchievementButtonClicked", "click OptionPopup.OnLeaderBoardButtonClicked");
            Assert.Contains("[social] playgames: shows the achievements", buttons);
            Assert.Contains("[social] playgames: shows the leaderboard", buttons);

            // The option popup is closed first so the swipe reaches the board. This one merge
            // clears the stage.
            string won = play.Do("click OptionPopup.OnCloseButtonClicked", "wait 1", "swipe left", "wait 2", "show");
            Assert.Contains("popup GameOverPopup", won);
            Assert.Contains("[social] playgames: achievement google.create_tower_256 progress 100", won);
            Assert.Contains("[social] playgames: achievement google.clear_stage_00 progress 100", won);
            Assert.Contains("[social] playgames: leaderboard LEADERBOARD_ID_STAGE_00 score 1256", won);
        }

        [Fact]
        public void EachAchievementIsReportedOnceATowerReportsEveryThresholdItPassesAndAClearOnlyItsOwnStage()
        {
            // The Market's target is 1024: the restored 512s pass two thresholds, their merge a third; the clear is the Market's alone.
            Play play = Load("Game_Stage02", () => Archive("02", "512 512 . . / . . . . / . . . . / . . . ."));
            play.Do("wait 3", "swipe left", "wait 2");
            Assert.Equal(new[] { "google.create_tower_256", "google.create_tower_512", "google.create_tower_1024", "google.clear_stage_02" }, Achievements(play.All));

            // Kept across runs: the Plaza's 256 reports only the Plaza's clear.
            Play again = Load("Game_Stage00", () => Archive("00", "128 128 . . / . . . . / . . . . / . . . ."), play.Data);
            again.Do("wait 3", "swipe left", "wait 2");
            Assert.Equal(new[] { "google.clear_stage_00" }, Achievements(again.All));
        }

        [Fact]
        public void AFirstPlayRunsTheStagesTutorialStepByStepRemembersItAndTheOptionPopupShowsTheHowToPagesAgain()
        {
            Play play = new Play("Game_Stage02");
            TakeTodaysBonus(); // read only when the start-of-game popups come, after the tutorial
            Assert.Contains("tutorialDialogueUiSample/dialogueLabel: Zombies are coming to the Market. Let us build towers.", play.Do("wait 1", "show"));

            // Forced towers, then the swipe guide: a wrong swipe is refused with a warning, the asked one merges.
            string guide = play.Do("click TutorialDialogUI.OnOkButtonClicked", "wait 1.5", "swipe left", "show");
            Assert.Contains("guide swipe right (warning)", guide);
            Assert.Equal(". . . . / . . . . / . 2 2 . / . . . .", Board(guide));
            string merged = play.Do("wait 1", "swipe right", "wait 1.5", "swipe right", "wait 2.5", "show");
            Assert.Equal(". . . . / . . . . / . . . 8 / . . . .", Board(merged));
            Assert.Contains("dialogueLabel: A tower of 8 can shoot. Here they come!", merged);
            Assert.Contains("score 12", merged);

            // The tutorial wave, then the skill guide with coins for it: another skill is refused, the asked one upgrades.
            Assert.Contains("dialogueLabel: Zombies that get in are locked in the cage.", play.Do("click TutorialDialogUI.OnOkButtonClicked", "wait 30", "show"));
            string skill = play.Do("click TutorialDialogUI.OnOkButtonClicked", "wait 1.5", "click Skill_RepairWall/SkillButton.OnUseSkillButtonClicked", "show");
            Assert.Contains("guide skill damage (warning)", skill);
            // The guide gives the 200 coins. Using the asked skill costs 50 of them, leaving 150.
            Assert.Contains("coins 200", skill);
            string thrown = play.Do("wait 1", "click Skill_TowerDamage/SkillButton.OnUseSkillButtonClicked", "wait 1.5", "click TutorialDialogUI.OnOkButtonClicked", "wait 4", "show");
            Assert.Contains("coins 150", thrown);
            Assert.Contains("guide swipe right", thrown);
            Assert.Equal(". . . . / . -2 2 . / . . . 8 / . . . .", Board(thrown));

            // The zombie block meets its tower; the end gives the reward items, then the stage starts for real.
            string end = play.Do("swipe right", "wait 1.5", "click TutorialDialogUI.OnOkButtonClicked", "wait 1", "show");
            Assert.Contains("popup TutorialRewardPopup", end);
            Assert.Contains("Rewards/Item0/itemNameLabel: Undo", end);
            Assert.Contains("Rewards/Item0/amountLabel: x2", end);
            Assert.Contains("Rewards/Item2/itemNameLabel: Cleaner", end);
            string started = play.Do("click TutorialRewardPopup.OnOkButtonClicked", "wait 1", "show");
            Assert.Contains("popup TowerTutorialPopup", started);
            Assert.Contains("Items/Item_Undo/Count: 2", started);
            Assert.Contains("Items/Item_Constructor/Count: 1", started);
            // The tutorial's reward items are already in the inventory when the real stage starts
            // at wave 1.
            Assert.Contains("wave 1 (5 turns left)", started);
            // Saved as false once done, so the next run below starts the stage at once.
            Assert.False(Utility.loadValue<bool>("tutorial.stage02.file.name"));

            // Done: the next run starts the stage at once; the option popup's tutorial button shows the how-to pages.
            Play again = new Play("Game_Stage02", play.Data);
            string next = again.Do("wait 1", "show");
            Assert.DoesNotContain("dialogueLabel", next);
            // On that run the tower popup comes first and must be closed before the option popup
            // can be reached.
            string howTo = again.Do("click TowerTutorialPopup.OnOkButtonClicked", "wait 3", "click GameManager.OnOptionButtonClicked", "click OptionPopup.OnTutorialButtonClicked", "show");
            Assert.Contains("popup TutorialPopup", howTo);
            Assert.Contains("pages 1/3", howTo);
            Assert.Contains("pages 2/3", again.Do("swipe left", "show"));
        }

        [Fact]
        public void TheHintBannersAppearWhenTheirEventComes()
        {
            Play play = Load("Game_Stage02", () =>
            {
                // 200 coins pay for the damage skill, and the constructor and the archive's hammer
                // make both item buttons usable.
                PlayerPrefs.SetInt("GameCoin", 200);
                Utility.saveDictionary("item.inventory", new Dictionary<EItemType, int> { { EItemType.Item_Constructor, 1 } });
                Archive("02", "8 . . . / . . . . / . . . . / . 4 . .", a => a.hammer = 1);
            });
            const string hint = "label UI Root/Tutorial/itemDescLabel: ";
            Assert.Contains(hint + "Swipe to merge towers of the same number.", play.Do("wait 3", "show"));
            // Each hint hides itself within 3 s, so the next assertion sees only the hint its own
            // event brought.
            Assert.DoesNotContain(hint, play.Do("wait 3", "show"));

            Assert.Contains(hint + "Zombies are coming!", play.Do("click GameManager.OnZombieWaveButtonClicked", "wait 1", "show"));
            Assert.DoesNotContain(hint, play.Do("wait 3", "show"));
            Assert.Contains(hint + "Tower damage up!", play.Do("click Skill_TowerDamage/SkillButton.OnUseSkillButtonClicked", "wait 1", "show"));

            // An item that picks a tower says how while it waits for the pick, and the play hint comes back after it.
            Assert.Contains(hint + "Pick a tower to upgrade it.", play.Do("wait 3", "click Item_Constructor/ItemButton.OnItemUseButtonClicked", "wait 1", "show"));
            // The tap finishes the constructor's pick, and the play hint returns in its place.
            Assert.Contains(hint + "Swipe to merge towers of the same number.", play.Do("tap Tile(1,0)", "wait 1", "show"));
            Assert.Contains(hint + "Pick a tower or zombie block to smash.", play.Do("wait 3", "click Item_Hammer/ItemButton.OnItemUseButtonClicked", "wait 1", "show"));
        }

        // ---------- the rules the jobs rest on ----------

        [Fact]
        public void AMissionCountsOnlyItsOwnEventAndOneGameProgressStartsOverWithEachGame()
        {
            // Using the constructor counts for its mission; the merge beside it is no combo of 2.
            Play play = Load("Game_Stage00", () =>
            {
                // With missions 1 to 3 done, missions 4 and 5 are in play.
                Missions("0-0=5", "0-1=1", "0-2=1");
                Utility.saveDictionary("item.inventory", new Dictionary<EItemType, int> { { EItemType.Item_Constructor, 1 } });
                Archive("00", "4 . . . / . . . . / . . . . / . 2 . .");
            });
            string used = play.Do("wait 3", "click Item_Constructor/ItemButton.OnItemUseButtonClicked", "tap Tile(1,0)", "wait 3", "show");
            Assert.Contains("missionTitleLabel: 5. Use the constructor", used);
            Assert.Contains("missionRewardUIPrefab/descriptionLabel: Constructor x1", used);
            // Keys use zero-based mission indexes: "0-4" is mission 5 and "0-3" is mission 4, the
            // combo of 2.
            Assert.True(MissionManager.Instance.IsComplete("0-4"));
            Assert.False(MissionManager.Instance.IsComplete("0-3"));

            // The Factory's "3 times in one game" mission starts at 0 in every game; its "kill 5" keeps what it had.
            Play factory = Load("Game_Stage03", () => Missions("3-0=2", "3-3=2"));
            string list = factory.Do("wait 3", "click GameManager.OnOptionButtonClicked", "click OptionPopup.OnMissionListButtonClicked", "show");
            string[] rows = ListRows(list);
            Assert.Contains("1 Kill 5 zombies · Slow time +0.1s · 2/5", rows);
            Assert.Contains("4 Deal 10 damage or more 3 times in one game · Cleaner x2 · 0/3", rows);
            // The reset is written to the save as well as shown, so no value from an earlier game
            // can remain.
            Assert.Equal(0, Utility.loadValue<Dictionary<string, UserMissionData>>("user_mission_data_log_v_1.1.0")["3-3"].value);
        }

        [Fact]
        public void TheTutorialsMergesDoNotCountForMissions()
        {
            // The Plaza's tutorial merges twice; its "merge 5 times" mission starts at 0 when the stage starts for real.
            Play play = new Play("Game_Stage00");
            TakeTodaysBonus(); // read only when the start-of-game popups come, after the tutorial
            play.Do("wait 1", "click TutorialDialogUI.OnOkButtonClicked", "wait 1.5", "swipe right", "wait 1.5", "swipe right", "wait 2.5",
                "click TutorialDialogUI.OnOkButtonClicked", "wait 1", "click TutorialRewardPopup.OnOkButtonClicked", "wait 1");
            string panel = play.Do("click TowerTutorialPopup.OnOkButtonClicked", "wait 1", "show");
            Assert.Contains("Mission/Mission0/Title: 1. Merge towers 5 times", panel);
            Assert.Contains("Mission/Mission0/Progress: 0/5", panel);
            // The two undos come from the tutorial's rewards, not from any mission.
            Assert.Contains("Items/Item_Undo/Count: 2", panel);
        }
    }
}
