using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class GameTests
    {
        /// <summary>A save whose tutorials are done (and whatever the setup saves through the game), then the scene loaded as a player types it.</summary>
        private static Play Load(string scene, Action setup = null) { return Play.Saved(scene, setup).Then("wait 1"); }

        /// <summary>The stage loaded and its start-of-game popups closed (the tower tutorial, then the missions panel that closes itself).</summary>
        private static Play Stage(string scene, Action setup = null) { return Load(scene, setup).Then("click TowerTutorialPopup.OnOkButtonClicked", "wait 3"); }

        // ---------- the jobs ----------

        [Fact]
        public void StartingAStageBuildsTheBoardTheHudAndTheStartPopups()
        {
            Play play = Load("Game_Stage01");
            string start = play.Do("show");
            Assert.Contains("== scene Game_Stage01 ==", start);
            Assert.Contains("popup TowerTutorialPopup", start);
            string[] cells = Cells(start);
            // A 4x4 board, so sixteen cells; a fresh stage starts with exactly two blocks, each a
            // 2 or a 4.
            Assert.Equal(16, cells.Length);
            Assert.Equal(2, cells.Count(c => c != "."));
            Assert.All(cells.Where(c => c != "."), c => Assert.Contains(c, new[] { "2", "4" }));
            Assert.Equal("hud score 0 (best 0) · coins 0 · wave 1 (5 turns left) · wall 10/10", Hud(start));

            // The chain goes on when the tutorial popup closes: the missions in play, shown for a while, then the play hint.
            string missions = play.Do("click TowerTutorialPopup.OnOkButtonClicked", "wait 0.5", "show");
            Assert.Contains("popup Mission", missions);
            Assert.Contains("Mission/Mission0/Title: 1. Kill 5 zombies", missions);
            string playing = play.Do("wait 3", "show");
            Assert.DoesNotContain("popup", playing);
            Assert.Contains("Tutorial/itemDescLabel: Swipe to merge towers of the same number.", playing);
        }

        [Fact]
        public void ASwipeSlidesAndMergesScoresAndAddsOneNewBlockOnlyWhenSomethingMoved()
        {
            // Left: 2 + 2 make a 4 that does not merge again with the 4 sliding in behind it, so
            // the row starts 4 4.
            Play play = Stage("Game_Stage00", () => Archive("00", "2 2 4 . / . . . . / . . . . / 8 . . ."));
            string after = play.Do("swipe left", "wait 1", "show");
            string[] rows = Board(after).Split(new[] { " / " }, StringSplitOptions.None);
            Assert.StartsWith("4 4 .", rows[0]);
            Assert.StartsWith("8", rows[3]);
            string[] cells = Cells(after);
            // Four blocks (2, 2, 4, 8), less the one merge, plus the single new block: four.
            Assert.Equal(4, cells.Count(c => c != "."));
            // The score gains the merged tower's value: 2 + 2 = 4.
            Assert.Contains("hud score 4 (best 0)", after);

            // Everything against the left edge with no pair: nothing moves, no block comes, the score stays.
            play = Stage("Game_Stage00", () => Archive("00", "2 . . . / 4 . . . / 8 . . . / 16 . . ."));
            string still = play.Do("swipe left", "wait 1", "show");
            Assert.Equal("2 . . . / 4 . . . / 8 . . . / 16 . . .", Board(still));
            Assert.Contains("Not Exist Block Move", still);
            Assert.Contains("hud score 0 (best 0)", still);
        }

        [Fact]
        public void EqualTowersMergeOnceAZombieMeetingItsTowerLeavesARuinForFiveMovesAndZombiesDouble()
        {
            // Left: 2 and its zombie -2 make a ruin (0); -4 and -4 make -8; two max towers (2048) stay; 4 and -2 pass each other.
            Play play = Stage("Game_Stage00", () => Archive("00", "2 -2 . . / -4 -4 . . / 2048 2048 . . / 4 -2 . ."));
            string merged = play.Do("swipe left", "wait 1", "show");
            string[] rows = Board(merged).Split(new[] { " / " }, StringSplitOptions.None);
            Assert.StartsWith("0 ", rows[0]);
            Assert.StartsWith("-8 ", rows[1]);
            Assert.StartsWith("2048 2048 ", rows[2]);
            Assert.StartsWith("4 -2 ", rows[3]);
            // There is no score for the ruin, the zombie merge or the towers that stayed.
            Assert.Contains("hud score 0 (best 0)", merged);

            // The ruin takes no part in merges and goes after the fifth move that follows.
            play = Stage("Game_Stage00", () => Archive("00", "2 -2 . . / . . . . / . . . . / 16 . . ."));
            // The sides alternate so that the 16 moves on every swipe.
            string[] moves = { "swipe left", "swipe right", "swipe left", "swipe right", "swipe left", "swipe right" };
            // The first swipe makes the ruin; it is still there after that swipe and the four that
            // follow, and gone after the fifth, moves[5].
            for (int i = 0; i < 5; i++) Assert.Contains("0", Cells(play.Do(moves[i], "wait 1", "show")));
            Assert.DoesNotContain("0", Cells(play.Do(moves[5], "wait 1", "show")));
        }

        [Fact]
        public void NewBlocksAreTwoOrFourByConfigsRatio()
        {
            // The ratios are static and shared by every test: they are kept here and put back in
            // finally, even when an assertion fails.
            int two = Config.BLOCK_RATIO_VALUE_2, four = Config.BLOCK_RATIO_VALUE_4;
            try
            {
                // A ratio of 0 to 1 makes every new block a 4, so both starting blocks are 4s.
                Config.BLOCK_RATIO_VALUE_2 = 0;
                Config.BLOCK_RATIO_VALUE_4 = 1;
                Assert.Equal(new[] { "4", "4" }, Cells(Stage("Game_Stage00").Do("show")).Where(c => c != ".").ToArray());
                Config.BLOCK_RATIO_VALUE_2 = 1;
                Config.BLOCK_RATIO_VALUE_4 = 0;
                Assert.Equal(new[] { "2", "2" }, Cells(Stage("Game_Stage00").Do("show")).Where(c => c != ".").ToArray());
            }
            finally
            {
                Config.BLOCK_RATIO_VALUE_2 = two;
                Config.BLOCK_RATIO_VALUE_4 = four;
            }
        }

        [Fact]
        public void AFullBoardWithoutMovesOffersToTidyUpLowTowersOrWarnsEvenWithoutZombieWaves()
        {
            // Wall Gate with towers below 32: tidy up, which clears the towers of 4 and less.
            Play play = Stage("Game_Stage01", () => Archive("01", "8 16 8 16 / 16 2 4 2 / 2 4 2 4 / 4 2 4 2"));
            string offer = play.Do("swipe left", "show");
            Assert.Contains("labelTitle: Tidy Up", offer);
            Assert.Contains("labelMessage: The board is full. Clear the small towers?", offer);
            string tidy = play.Do("click GameAlertPopup.OnOkButtonClicked", "wait 0.5", "show");
            // Only the five 8s and 16s stay, and the tidy up brings no new block.
            Assert.Equal("8 16 8 16 / 16 . . . / . . . . / . . . .", Board(tidy));

            // The Plaza has no wave data: a full board still warns, then offers to give up.
            play = Stage("Game_Stage00", () => Archive("00", "8 16 8 16 / 16 8 16 8 / 8 16 8 16 / 16 8 16 8"));
            string warned = play.Do("swipe left", "show");
            Assert.Contains("labelMessage: No more moves. Use an item or the game ends.", warned);
            // A swipe on the still stuck board, after the warning, is what brings the give-up
            // offer.
            Assert.Contains("popup GameGiveUpPopup", play.Do("click GameAlertPopup.OnOkButtonClicked", "wait 0.5", "swipe down", "show"));

            // Elsewhere below 8 it clears the whole board: two new blocks come, and a swipe moves them (a move brings one more).
            play = Stage("Game_Stage00", () => Archive("00", "2 4 2 4 / 4 2 4 2 / 2 4 2 4 / 4 2 4 2"));
            Assert.Equal(2, Cells(play.Do("swipe left", "click GameAlertPopup.OnOkButtonClicked", "wait 0.5", "show")).Count(c => c != "."));
            Assert.True(Cells(play.Do("swipe left", "wait 1", "swipe right", "wait 1", "show")).Count(c => c != ".") > 2);
        }

        [Fact]
        public void AFullBoardRightAfterThePlazasTutorialOffersTheTidyUpVideoThenWarnsAsAFreshLaunchDoes()
        {
            // No save is made beforehand, so the Plaza's tutorial dialogs come first and are
            // clicked through.
            Play play = new Play("Game_Stage00");
            TakeTodaysBonus();
            play.Do("wait 1", "click TutorialDialogUI.OnOkButtonClicked", "wait 1.5", "swipe right", "wait 1.5", "swipe right", "wait 2.5",
                "click TutorialDialogUI.OnOkButtonClicked", "wait 1", "click TutorialRewardPopup.OnOkButtonClicked", "wait 1", "click TowerTutorialPopup.OnOkButtonClicked", "wait 3");

            // Rows filled by left and right, now and then up: the board fills, with an 8 or more; the mission cards taken on the way.
            string[] moves = { "swipe left", "swipe right", "swipe up" };
            string show = "";
            // At most 500 rounds, so a board that never fills fails the asserts below instead of
            // hanging the test.
            for (int i = 0; i < 500 && !show.Contains("popup GameAlertPopup"); i++)
                show = play.Do(show.Contains("popup MissionRewardUI") ? "click MissionRewardUI.OnOkButtonClocked" : moves[i % 3], "wait 0.5", "show");
            Assert.Contains("labelMessage: Watch a video to tidy up the board?", show);
            Assert.Contains("labelMessage: No more moves. Use an item or the game ends.", play.Do("click GameAlertPopup.OnCancelButtonClicked", "show"));
            // Over the whole run, not just the last screen, no exception was logged.
            Assert.DoesNotContain("Exception", play.All);
        }

        [Fact]
        public void HoldingATowerShowsItsInfoAndRangeAndTheInfoButtonShowsEveryRange()
        {
            Play play = Stage("Game_Stage00", () => Archive("00", ". . . . / . 8 . . / . . 16 . / 2 . . ."));
            // Tiles are Tile(column, row counted from the bottom): the 8 is Tile(1,2), the 16
            // Tile(2,1), the 2 Tile(0,0).
            string held = play.Do("hold Tile(1,2)", "wait 1.2", "show");
            Assert.Contains("TowerInfo/Values: Guard Post / 8 / 5 / 1s / 15m", held);
            Assert.Contains("range Tile(1,2) 1.5", held);
            // Holding one tower shows its range only, not the 16's.
            Assert.DoesNotContain("Tile(2,1)", held);

            string released = play.Do("release", "show");
            Assert.DoesNotContain("TowerInfo", released);
            Assert.DoesNotContain("range", released);

            // A touch near the board's centre (here on Tile(2,1)) reaches the tile, not a UI button.
            Assert.Contains("TowerInfo/Values: Crossbow Tower / 16", play.Do("hold 405 640", "wait 1.5", "show", "release"));

            string info = play.Do("hold InfoButton", "wait 0.2", "show", "release");
            // The info button shows every tower's range at once; the 2 reaches nowhere, 0.0.
            Assert.Contains("range Tile(0,0) 0.0 · Tile(2,1) 1.6 · Tile(1,2) 1.5", info);
            Assert.Contains("DamageEffects/blockValueEffectLabelPrefab: 16", info);
            Assert.DoesNotContain("nothing to hold", play.Do("hold UI Root/Top/Score", "release"));
        }

        [Fact]
        public void ReachingTheClearTargetWinsSavesTheBestScoreAndUnlocksTheNextStage()
        {
            // 128 + 128 makes stage 0's target 256; the 8 + 8 beside it builds the 16 of the mission that opens the market (Stage_02).
            Play play = Stage("Game_Stage00", () => Archive("00", "128 128 . . / 8 8 . . / . . . . / . . . .", a => a.score = 1000));
            string won = play.Do("swipe left", "wait 2", "show");
            Assert.Contains("popup GameOverPopup", won);
            Assert.Contains("Result/Title: Town Saved!", won);
            Assert.Contains("Result/Score: 1,272", won);
            Assert.Contains("Result/Turns: 1", won);
            // The best is saved as soon as the stage is won, before any choice on the popup.
            Assert.Equal(1272, PlayerPrefs.GetInt("high_score_stage_00"));
            Assert.Equal(new List<string> { "Stage_02" }, Utility.loadList<string>("unlock_waiting_mode_list"));
            // The won game leaves no archive behind.
            Assert.False(Utility.isValueStored("game.archive.stage00.data"));

            // Continue plays on past the target.
            string on = play.Do("click GameOverPopup.OnContinueButtonClicked", "wait 3", "swipe right", "wait 1", "show");
            Assert.DoesNotContain("popup GameOverPopup", on);
            Assert.Contains("hud score 1,272 (best 1,272)", on);
            // The 256 made by the win is still on the board, pushed to the right end of the top
            // row.
            Assert.StartsWith(". . . 256", Board(on));
        }

        [Fact]
        public void AFullCageEndsTheStageWithTheEndingAndRetryStartsAFreshBoard()
        {
            // No tower that shoots. Each move throws a caged zombie onto the board; the fifth calls the first wave, three zombies for a cage of three.
            Play play = Stage("Game_Stage02", () => Archive("02", "2 4 . . / 4 2 . . / . . . . / . . . .", a => a.zombieArchiveData = new List<int> { 1, 1 }));
            // At most ten swipes, alternating sides so each one moves something, until the wave is
            // announced.
            for (int i = 0; i < 10 && !play.Do("show").Contains("Zombies are coming!"); i++) play.Do(i % 2 == 0 ? "swipe right" : "swipe left", "wait 1");
            Assert.Contains("life 3/3", play.Do("show"));

            // The wave walks into the cage; the ending plays with the UI faded out, then the game-over popup.
            string ending = play.Do("wait 16", "show");
            Assert.DoesNotContain("hud ", ending);
            Assert.DoesNotContain("popup GameOverPopup", ending);
            string over = play.Do("wait 14", "show");
            Assert.Contains("popup GameOverPopup", over);
            Assert.Contains("Result/Title: Game Over", over);

            // Retry gives a fresh board of two blocks, the score back to 0 and the first wave
            // again.
            string again = play.Do("click GameOverPopup.OnOkButtonClicked", "wait 3", "show");
            Assert.DoesNotContain("popup GameOverPopup", again);
            Assert.Equal(2, Cells(again).Count(c => c != "."));
            Assert.StartsWith("hud score 0 (best ", Hud(again));
            // The Market's HUD ends with the cage's life where the Wall Gate's shows the wall.
            Assert.EndsWith("wave 1 (5 turns left) · life 3/3", Hud(again));
        }

        [Fact]
        public void ABoardWithNoMoveWarnsThenOffersToGiveUpAndGivingUpEndsTheGame()
        {
            // Two equal zombie blocks side by side can still merge: a swipe that moves nothing warns of nothing.
            Play play = Stage("Game_Stage02", () => Archive("02", "8 16 8 16 / 16 8 16 8 / 8 16 8 16 / -4 -4 16 8"));
            Assert.DoesNotContain("popup GameAlertPopup", play.Do("swipe up", "show"));

            play = Stage("Game_Stage02", () => Archive("02", "8 16 8 16 / 16 8 16 8 / 8 16 8 16 / 16 8 16 8"));
            string warned = play.Do("swipe left", "show");
            Assert.Contains("popup GameAlertPopup", warned);
            Assert.Contains("labelMessage: ", warned);

            // As in the Plaza, the swipe after the warning brings the offer.
            string offer = play.Do("click GameAlertPopup.OnOkButtonClicked", "wait 0.5", "swipe up", "show");
            Assert.Contains("popup GameGiveUpPopup", offer);
            Assert.Contains("gameGiveUpPopupSample(Clone)/Life/Label: 3/3", offer);

            string over = play.Do("click GameGiveUpPopup.OnOkButtonClicked", "wait 20", "show");
            Assert.Contains("Result/Title: Game Over", over);

            string map = play.Do("click GameOverPopup.OnGoMainButtonClicked", "wait 3", "show");
            Assert.DoesNotContain("== scene Game_Stage02 ==", map);
        }

        [Fact]
        public void LosingFocusSavesTheGameAndLoadingTheStageResumesItWhileRestartStartsFresh()
        {
            Play play = Stage("Game_Stage02", () =>
            {
                Archive("02", "2 . . . / . 4 . . / . . 8 . / . . . 16", a =>
                {
                    a.zombieArchiveData = new List<int> { 1, 3 };
                    a.skillStatusData = new Dictionary<int, int> { { (int)ESkillType.Skill_TowerCriticalHit, 1 } };
                    a.score = 300;
                });
                PlayerPrefs.SetInt("GameCoin", 120);
                Utility.saveDictionary("item.inventory", new Dictionary<EItemType, int> { { EItemType.Item_Undo, 2 } });
            });
            string before = play.Do("click Skill_TowerDamage/SkillButton.OnUseSkillButtonClicked", "swipe up", "wait 1",
                "click Item_Undo/ItemButton.OnItemUseButtonClicked", "wait 1", "swipe down", "wait 1", "show");
            // 120 coins less 50 for the damage skill's first level; two undos less the one used.
            Assert.Contains("coins 70", before);
            Assert.Contains("Items/Item_Undo/Count: 1", before);

            // Focus off stores the game; loading the scene again resumes it instead of starting
            // fresh.
            string saved = play.Do("focus off", "focus on", "scene Game_Stage02", "wait 3", "show");
            Assert.Equal(Board(before), Board(saved));
            Assert.Equal(Hud(before), Hud(saved));
            foreach (string line in before.Split('\n').Where(l => l.Contains("Skills/") || l.Contains("Items/Item_Undo/Count")))
                Assert.Contains(line, saved);

            // Restart asks first; the alert's OK confirms it.
            string fresh = play.Do("click GameManager.OnReStartGameButtonClicked", "click GameAlertPopup.OnOkButtonClicked", "wait 3", "show");
            Assert.Equal(2, Cells(fresh).Count(c => c != "."));
            Assert.Contains("hud score 0 (best 0) · coins 70 · wave 1 (5 turns left) · life 3/3", fresh);
            // Coins stay at 70 but the skills start over: the damage skill is back to its first
            // price, 50.
            Assert.Contains("Skills/Skill_TowerDamage/Price: 50", fresh);
        }

        [Fact]
        public void InBlitzTheTimerCountsDownFromTheFirstMoveAndEndsTheGameAtZero()
        {
            // The value is static and shared by other tests, so it is kept and restored in
            // finally.
            int blitzTime = Config.BLITZ_MODE_TIME;
            try
            {
                // A short Blitz, to keep the test quick (the game's is 180 seconds).
                Config.BLITZ_MODE_TIME = 20;
                Play play = Stage("Game");
                // Two seconds pass before any move, and the timer still shows the full 20.
                string start = play.Do("wait 2", "show");
                Assert.DoesNotContain("Exception", play.All);
                Assert.Contains("hud score 0 (best 0) · time 20", start);
                Assert.Equal(2, Cells(start).Count(c => c != "."));

                string running = play.Do("swipe left", "wait 10", "show");
                Assert.Contains("time 11", running);
                // 35 seconds is well past the 11 left, leaving time for the game to end and its
                // popup to show.
                string over = play.Do("wait 35", "show");
                Assert.Contains("popup GameOverPopup", over);
                Assert.Contains("Result/Title: Game Over", over);
                // Blitz keeps out of the stages' leaderboards: its score goes to the default one.
                Assert.Contains("[social] playgames: leaderboard " + SocialPlatformManager.leaderboard_id_google + " score", over);
            }
            finally
            {
                Config.BLITZ_MODE_TIME = blitzTime;
            }
        }
    }
}
