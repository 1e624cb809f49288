/*
 * Tests for the map scene, each driving a Play session with command strings (clicks, taps, key
 * presses, waits, scene loads and "show") and checking the returned screen text, saved values and
 * static game state. Most tests start from MapAfterTutorial: it loads the map and marks its
 * tutorial done. It then runs any setup of saved bests, unlocks or mission keys and reloads the
 * map so the scene reads them. The tutorial tests instead start from an unseeded Play, so the
 * first-run dialogue appears. Passing play.Data to a new Play carries the saved data into a later
 * run.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MapTests
    {
        /// <summary>The map on a save whose map tutorial is done, after the setup (saved data, unlocks) made on a first visit.</summary>
        private static Play MapAfterTutorial(System.Action setup = null)
        {
            // The map is loaded before the setup runs, so objects the setup reaches, such as the
            // UserDataTrackingManager found by Tracking, already exist.
            Play play = new Play("Map");
            // False is the value the tutorial itself leaves once finished, as the first-run tests
            // below assert, so the map treats its tutorial as done.
            Utility.saveValue("tutorial.map.file.name", false);
            if (setup != null) setup();
            // Reloading the map after the setup makes the new scene read the flag, bests and
            // unlocks just saved.
            play.Do("scene Map", "wait 0.1");
            return play;
        }

        /// <summary>
        /// Looked up on every use, so it returns the tracker of whichever map is loaded; it gives
        /// null when no UserDataTrackingManager is in the scene.
        /// </summary>
        private static UserDataTrackingManager Tracking { get { return Object.FindObjectOfType<UserDataTrackingManager>(); } }

        [Fact]
        public void TheMapShowsEachStageWithItsBestsAndLock()
        {
            Play play = MapAfterTutorial(() =>
            {
                // The Plaza (stage 00) keeps turns as its second best, while later stages keep the
                // wave and the highest tower; the asserts below expect the label title to follow
                // (Turns versus Wave).
                PlayerPrefs.SetInt("high_score_stage_00", 960);
                PlayerPrefs.SetInt("max_turn_score_stage_00", 57);
                PlayerPrefs.SetInt("high_score_stage_01", 740);
                PlayerPrefs.SetInt("max_wave_score_stage_01", 6);
                PlayerPrefs.SetInt("max_tower_score_stage_01", 256);
                Tracking.UnlockMode(EGameMode.Stage_01);
            });
            string map = play.Do("show");

            Assert.Contains("Stage_00/Title/Title: Plaza", map);
            Assert.Contains("Stage_00/Score/MaxScore: 960", map);
            Assert.Contains("Stage_00/Score/MaxWaveTitle: Turns", map);
            Assert.Contains("Stage_00/Score/MaxWave: 57", map);
            Assert.Contains("stage Stage_00: unlocked, play", map);
            Assert.Contains("Stage_01/Score/MaxScore: 740", map);
            Assert.Contains("Stage_01/Score/MaxWaveTitle: Wave", map);
            Assert.Contains("Stage_01/Score/MaxWave: 6", map);
            // An unlocked stage that saved a highest tower shows it in place of the plain play
            // state seen on the Plaza.
            Assert.Contains("stage Stage_01: unlocked, max tower 256", map);
            // Locked stages show their title and the mission that opens them, not their scores.
            Assert.Contains("stage Stage_03: locked", map);
            Assert.Contains("Stage_03/Title/Title: Factory", map);
            Assert.Contains("Stage_03/UnlockCondition/Desc: Clear mission 3 in Wall Gate to unlock.", map);
            Assert.DoesNotContain("Stage_03/Score", map);
            Assert.Contains("stage Stage_02: locked", map);
        }

        [Fact]
        public void PlayOnAnUnlockedStageLoadsItsGameAndALockedStageOnlyShakes()
        {
            Play play = MapAfterTutorial(() => Tracking.UnlockMode(EGameMode.Stage_01));

            // Clicking a locked stage only tilts its lock: a second later the scene is still the
            // map and no game mode has been chosen.
            string locked = play.Do("click Stage_02/MapModeButton.OnClickPlayButton", "show");
            Assert.Contains("stage Stage_02: locked, lock tilted", locked);
            Assert.Contains("== scene Map ==", play.Do("wait 1", "show"));
            Assert.Equal(EGameMode.Invaild, GameModeManager.Instance.CurrentGameMode);

            // Clicking an unlocked stage sets the game mode and the Loading scene's next scene,
            // and saves the stage as the last one played.
            string loading = play.Do("click Stage_01/MapModeButton.OnClickPlayButton", "wait 0.15", "show");
            Assert.Contains("== scene Loading ==", loading);
            Assert.Equal(EGameMode.Stage_01, GameModeManager.Instance.CurrentGameMode);
            Assert.Equal("Game_Stage01", LoadingSceneManager.nextSceneName);
            Assert.Equal("Stage_01", Utility.loadValue<string>("last_played_stage_file"));
        }

        [Fact]
        public void BlitzStartsTheBlitzGameThroughLoading()
        {
            Play play = MapAfterTutorial();
            // Blitz has no stage scene of its own; it loads the shared "Game" scene through
            // Loading.
            string loading = play.Do("click MapSceneManager.OnBlitzModeClicked", "wait 0.15", "show");

            Assert.Contains("== scene Loading ==", loading);
            Assert.Equal(EGameMode.Blitz, GameModeManager.Instance.CurrentGameMode);
            Assert.Equal("Game", LoadingSceneManager.nextSceneName);
        }

        [Fact]
        public void TheFirstRunTutorialGuidesToThePlazaAndIsNotShownAgain()
        {
            // No setup here, so the save has no tutorial flag and the map starts its first-run
            // dialogue.
            Play play = new Play("Map");
            Assert.Contains("dialogueLabel: Welcome, commander.", play.Do("wait 1", "show"));
            Assert.Contains("dialogueLabel: Shall we take back the first town?", play.Do("click TutorialDialogUI.OnOkButtonClicked", "wait 0.5", "show"));
            string guide = play.Do("click TutorialQuestionDialogUI.OnOkButtonClicked", "wait 0.5", "show");
            Assert.Contains("tutorialButtonGuideUiSample/dialogueLabel: Tap the Plaza to start.", guide);

            // Another stage does not answer the guide; the Plaza ends the tutorial and starts its game.
            Assert.Contains("== scene Map ==", play.Do("click Stage_02/MapModeButton.OnClickPlayButton", "wait 0.5", "show"));
            // Only the Plaza answers the button guide; choosing it ends the tutorial and routes to
            // Game_Stage00.
            Assert.Contains("== scene Loading ==", play.Do("click Stage_00/MapModeButton.OnClickPlayButton", "wait 0.15", "show"));
            Assert.Equal("Game_Stage00", LoadingSceneManager.nextSceneName);
            Assert.False(Utility.loadValue<bool>("tutorial.map.file.name"));

            // A new run on the same saved data shows no dialogue, since the flag was saved as
            // done.
            Play next = new Play("Map", play.Data);
            Assert.DoesNotContain("dialogueLabel", next.Do("wait 1.5", "show"));
        }

        [Fact]
        public void AnsweringNoToTheTutorialQuestionGivesTheOtherDialogueAndEndsIt()
        {
            Play play = new Play("Map");
            play.Do("wait 1", "click TutorialDialogUI.OnOkButtonClicked", "wait 0.5");
            // Cancel on the question gives a different dialogue and skips the button guide; its OK
            // then ends the tutorial with the same saved flag.
            string other = play.Do("click TutorialQuestionDialogUI.OnCancelButtonClicked", "wait 0.5", "show");
            Assert.Contains("dialogueLabel: When you are ready, tap a town on the map.", other);
            Assert.DoesNotContain("tutorialButtonGuideUiSample", other);

            string done = play.Do("click TutorialDialogUI.OnOkButtonClicked", "wait 0.5", "show");
            Assert.DoesNotContain("dialogueLabel", done);
            Assert.False(Utility.loadValue<bool>("tutorial.map.file.name"));
        }

        [Fact]
        public void PassiveIconsFollowTheMissionsUnlockedAndEnabledPassives()
        {
            Play play = MapAfterTutorial();
            Assert.Contains("passive unlock_slow: Locked", play.Do("show"));

            // A finished mission's reward unlocks the slow passive; building the 32 tower enables it.
            MissionManager.Instance.unlockedPassiveKeyList.Add("unlock_slow_32");
            MissionManager.Instance.unlockedPassiveKeyList.Add("attack_speed_1");
            MissionManager.Instance.CheckPassive();
            string unlocked = play.Do("wait 0.1", "show");
            Assert.Contains("passive unlock_slow: Unlocked", unlocked);
            Assert.Contains("unlock_slow/conditionLabel: Active after building 32", unlocked);
            Assert.Contains("passive attack_speed: Unlocked", unlocked);
            Assert.Contains("passive unlock_splash: Locked", unlocked);

            // Meeting the build_tower 32 condition moves the slow passive from Unlocked to Enabled
            // and removes its condition label, leaving the attack speed icon as it was.
            MissionManager.Instance.AddPassiveConditionKey("build_tower", "32");
            string enabled = play.Do("wait 0.1", "show");
            Assert.Contains("passive unlock_slow: Enabled", enabled);
            Assert.DoesNotContain("unlock_slow/conditionLabel", enabled);
            Assert.Contains("passive attack_speed: Unlocked", enabled);
        }

        [Fact]
        public void OptionStoreAndQuitOpenTheirPopupsAndQuitsCancelCloses()
        {
            Play play = MapAfterTutorial();
            string option = play.Do("click MapSceneManager.OnOptionButtonClicked", "show");
            Assert.Contains("popup OptionPopup", option);
            // The option popup pauses the game by setting the time scale to about zero; the quit
            // popup's cancel below leaves it at 1 again.
            Assert.True(Time.timeScale < 0.001f);
            // The map's has no collection or mission list (a game's managers fill them).
            Assert.Contains("no button for OptionPopup.OnCollectionButtonClicked", play.Do("click OptionPopup.OnCollectionButtonClicked", "click OptionPopup.OnMissionListButtonClicked"));
            Assert.Contains("popup OptionPopup", play.Do("show"));
            Assert.DoesNotContain("popup", play.Do("click OptionPopup.OnCloseButtonClicked", "show"));

            string store = play.Do("click MapSceneManager.OnStoreButtonClicked", "show");
            Assert.Contains("popup StorePopup", store);
            Assert.Contains("item_all_3/priceLabel: $2.99", store);
            play.Do("click StorePopup.OnCloseButtonClicked");

            // The Escape key opens the quit popup; its cancel closes it without leaving the map.
            Assert.Contains("popup QuitPopup", play.Do("key Escape", "show"));
            string closed = play.Do("click QuitPopup.OnCancelButtonClicked", "show");
            Assert.DoesNotContain("popup", closed);
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("== scene Map ==", closed);
        }

        [Fact]
        public void TheChosenLanguageIsSavedAndIntroRestartsInIt()
        {
            Play play = MapAfterTutorial();
            string languages = play.Do("click MapSceneManager.OnOptionButtonClicked", "click OptionPopup.OnLanguageButtonClicked", "show");
            Assert.Contains("popup LanguageSettingPopup", languages);
            Assert.Contains("label2: 한국어", languages);

            // Choosing Korean and confirming saves the language and restarts the Intro scene,
            // whose text then shows in Korean.
            string intro = play.Do("click Korean/LanguageSettingObject.OnButtonClicked", "click LanguageSettingPopup.OnOkButtonClicked", "wait 2", "show");
            Assert.Contains("== scene Intro ==", intro);
            Assert.Contains("textLabel: 죽은 자들이 일어났다.", intro);
            Assert.Equal("Korean", Utility.loadValue<string>("language"));
        }

        [Fact]
        public void AStageAMissionUnlockedShowsItsUnlockOnceOnTheNextVisit()
        {
            // Stage 0's third mission rewards unlock_stage_02: the mission manager puts the stage on the waiting list.
            Play play = MapAfterTutorial(() =>
            {
                // Done in the setup so that the map load that follows finds the stage on the
                // waiting list and shows its unlock popup.
                MissionManager.Instance.unlockedPassiveKeyList.Add("unlock_stage_02");
                MissionManager.Instance.CheckPassive();
            });
            string popup = play.Do("show");
            Assert.Contains("stageUnlockPopupSample(Clone)/labelModeTitle: Market", popup);
            Assert.Contains("stage Stage_02: locked", popup);

            // After 3.5 seconds the popup has gone, the stage is unlocked and the tutorial label
            // announces it.
            string unlocked = play.Do("wait 3.5", "show");
            Assert.DoesNotContain("stageUnlockPopupSample", unlocked);
            Assert.Contains("stage Stage_02: unlocked, play", unlocked);
            Assert.Contains("MapTutorialUI/itemDescLabel: The Market is open!", unlocked);

            // Reloading the map shows no popup again: the unlock is shown once and the stage stays
            // unlocked.
            string again = play.Do("scene Map", "wait 3.5", "show");
            Assert.DoesNotContain("stageUnlockPopupSample", again);
            Assert.Contains("stage Stage_02: unlocked, play", again);
        }
    }
}
