/*
 * Drives the game's alerts, options, store, ads, collection, daily bonus, sharing, analytics and
 * local notifications through Play runs. Each test loads a stage on a save prepared by a setup
 * action, types commands, and asserts on the lines that `show` and the host's log print. Several
 * tests reload with the first run's Data folder to check that what one run saved is read back by
 * the next. Global state such as Time.timeScale, Config, Application.platform, the store's
 * approval, FB.Events and AndroidJavaObject.Calls is read and written directly, so these tests
 * rely on the assembly-wide setting that turns off parallel runs. Tests that change a global put
 * it back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class PopupStoreAdsTests
    {
        /// <summary>The scene on a save whose tutorials are done (the tower popup's too), with what the setup saves, its start-of-game panels closed.</summary>
        private static Play Load(string scene, Action setup = null, string data = null)
        {
            // tutorial_popup_show is set before the caller's setup runs, so a setup can still
            // override it. The four seconds are played before the test's first command, but popups
            // that wait for an answer, such as the review alert, the daily bonus or the tower
            // offer, are still up after them; the tests that read those call `show` at once.
            return Play.Saved(scene, () => { PlayerPrefs.SetInt("tutorial_popup_show", 1); if (setup != null) setup(); }, data).Then("wait 4");
        }

        /// <summary>
        /// Finds the first line naming the item's counter and parses the text after its last space,
        /// so "…/Items/Item_Vaccine/Count: 3" gives 3. First throws when no such line is on screen,
        /// so the caller's `show` must include the item bar.
        /// </summary>
        private static int Count(string show, string item)
        {
            string line = show.Split('\n').First(l => l.Contains("Items/" + item + "/Count: "));
            return int.Parse(line.Substring(line.LastIndexOf(' ') + 1));
        }

        /// <summary>Checks that the show has the alert with that message and its buttons: OK alone, or yes and no.</summary>
        private static void Alert(string show, string message, bool okOnly)
        {
            Assert.Contains("popup GameAlertPopup", show);
            Assert.Contains("labelMessage: " + message, show);
            // A notice prints "alert buttons OK" and a question prints "alert buttons Yes · No";
            // any other button set fails the check.
            Assert.Contains(okOnly ? "alert buttons OK" : "alert buttons Yes · No", show);
        }

        // ---------- the jobs ----------

        [Fact]
        public void RestartAndGoToTheMapAskFirstCancelKeepsTheGameAndOkDoesIt()
        {
            // One tower on each row and column, so any move, merge or reset would show as a
            // changed board string.
            Play play = Load("Game_Stage02", () => Archive("02", "2 . . . / . 4 . . / . . 8 . / . . . 16"));
            string ask = play.Do("click GameManager.OnReStartGameButtonClicked", "show");
            Assert.Contains("popup GameAlertPopup", ask);
            Assert.Contains("labelTitle: Alert", ask);
            Assert.Contains("labelMessage: Restart the game?", ask);
            Assert.Contains("alert buttons Yes · No", ask);
            // While the alert is up the game is paused: the time scale sits at about zero.
            Assert.True(Time.timeScale < 0.001f);

            // Cancel closes the alert, leaves the saved board exactly as it was and sets the time
            // scale back to 1.
            string kept = play.Do("click GameAlertPopup.OnCancelButtonClicked", "wait 0.5", "show");
            Assert.DoesNotContain("popup GameAlertPopup", kept);
            Assert.Equal("2 . . . / . 4 . . / . . 8 . / . . . 16", Board(kept));
            Assert.Equal(1f, Time.timeScale);

            string fresh = play.Do("click GameManager.OnReStartGameButtonClicked", "click GameAlertPopup.OnOkButtonClicked", "wait 1", "show");
            // A restarted game starts with exactly two towers, counted as the non-empty cells of
            // the new board.
            Assert.Equal(2, Cells(fresh).Count(c => c != "."));

            // Going back to the map asks first. After Cancel, `show` still prints the stage's
            // scene header three seconds later; after OK, it prints the Map's.
            string map = play.Do("click GameManager.ShowGoMainAlertPopup", "show");
            Alert(map, "Go back to the map?", false);
            Assert.Contains("== scene Game_Stage02 ==", play.Do("click GameAlertPopup.OnCancelButtonClicked", "wait 3", "show"));
            Assert.Contains("== scene Map ==", play.Do("click GameManager.ShowGoMainAlertPopup", "click GameAlertPopup.OnOkButtonClicked", "wait 3", "show"));
        }

        [Fact]
        public void NoticesHaveOnlyOkQuestionsYesAndNoAndEachAnswerDoesWhatGameManagerSays()
        {
            // The 2 and the 4 are small enough for the tidy-up further down to clear, while the 16
            // is large enough to be kept.
            Play play = Load("Game_Stage02", () => Archive("02", "2 4 . . / 16 . . . / . . . . / . . . ."));
            // Pairs of GameManager method name and expected message, so the loop below steps by
            // two.
            string[] notices =
            {
                "ShowLastZombieWaveAlertPopup", "The last zombie wave is coming!",
                "ShowNoAdsAlertPopup", "No video is ready. Try again later.",
                "ShowGameOverAlertPopup", "No more moves. Use an item or the game ends.",
            };
            for (int i = 0; i < notices.Length; i += 2)
            {
                // Each notice offers OK alone, and OK closes it.
                Alert(play.Do("click GameManager." + notices[i], "show"), notices[i + 1], true);
                Assert.DoesNotContain("popup GameAlertPopup", play.Do("click GameAlertPopup.OnOkButtonClicked", "show"));
            }

            // Declining the video that tidies the board leaves the warning that the game is about to end.
            Alert(play.Do("click GameManager.ShowAutoAlignAdsAlertPopup", "show"), "Watch a video to tidy up the board?", false);
            // Declining the tidy-up video does not return to play: the game-over notice replaces
            // the question.
            Alert(play.Do("click GameAlertPopup.OnCancelButtonClicked", "show"), "No more moves. Use an item or the game ends.", true);
            play.Do("click GameAlertPopup.OnOkButtonClicked");

            // The free tidy-up and the tutorial's second chance only clear the towers of 4 and less.
            Alert(play.Do("click GameManager.ShowAutoAlignAlertPopup", "show"), "The board is full. Clear the small towers?", true);
            // The free tidy-up removes the 2 and the 4 and keeps the 16 in the cell where it was.
            Assert.Equal(". . . . / 16 . . . / . . . . / . . . .", Board(play.Do("click GameAlertPopup.OnOkButtonClicked", "wait 0.5", "show")));
            // Only the alert's text and button are checked here; it is left open because the test
            // ends.
            Alert(play.Do("click GameManager.ShowTutorialMoreChanceAlertPopup", "show"), "The board is full. Clear the small towers and try again.", true);
        }

        [Fact]
        public void TheReviewRequestComesEveryFifthGameUntilOneIsWrittenAndOkOpensTheStorePage()
        {
            // Each game started adds one to user_play_count: 4 saved here gives the review
            // question at once, and after one restart the count reads 6 further down.
            Play play = Load("Game_Stage02", () => PlayerPrefs.SetInt("user_play_count", 4));
            string review = play.Do("show");
            Assert.Contains("labelTitle: Review", review);
            Alert(review, "Do you enjoy the game? Please leave a review.", false);
            // OK opens the store page and saves already_write_review as 1. That flag keeps the
            // question away on the reload below, even at a count of 9.
            Assert.Contains("[open url] market://details?id=com.pribezo.dead2048", play.Do("click GameAlertPopup.OnOkButtonClicked"));
            Assert.Equal(1, PlayerPrefs.GetInt("already_write_review"));

            // Written once, it is not asked again; declined, the next game does not ask.
            Assert.DoesNotContain("labelTitle: Review", Load("Game_Stage02", () => PlayerPrefs.SetInt("user_play_count", 9), play.Data).Do("show"));
            // A new data folder starts from 4 again. Cancel declines, and the restart that follows
            // brings the count to 6, which does not ask.
            play = Load("Game_Stage02", () => PlayerPrefs.SetInt("user_play_count", 4));
            play.Do("click GameAlertPopup.OnCancelButtonClicked", "click GameManager.OnReStartGameButtonClicked", "click GameAlertPopup.OnOkButtonClicked", "wait 1");
            Assert.DoesNotContain("labelTitle: Review", play.Do("show"));
            Assert.Equal(6, PlayerPrefs.GetInt("user_play_count"));
        }

        [Fact]
        public void OptionsSwitchMusicAndSoundKeptAcrossRunsAndReachEveryPage()
        {
            // Any board will do; it only gives the options a game to sit over.
            Play play = Load("Game_Stage02", () => Archive("02", "2 . . . / . 4 . . / . . 8 . / . . . 16"));
            string option = play.Do("click GameManager.OnOptionButtonClicked", "show");
            Assert.Contains("popup OptionPopup", option);
            Assert.Contains("bgmLabel: ON", option);
            Assert.Contains("sfxLabel: ON", option);
            // Each toggle flips its own label from ON to OFF.
            string off = play.Do("click OptionPopup.OnBgmButtonClicked", "click OptionPopup.OnSfxButtonClicked", "show");
            Assert.Contains("bgmLabel: OFF", off);
            Assert.Contains("sfxLabel: OFF", off);
            Assert.DoesNotContain("popup OptionPopup", play.Do("click OptionPopup.OnCloseButtonClicked", "show"));
            // Closing the options leaves the game running.
            Assert.Equal(1f, Time.timeScale);

            // The same data folder: the OFF settings come back from the save.
            Play next = Load("Game_Stage02", null, play.Data);
            string kept = next.Do("click GameManager.OnOptionButtonClicked", "show");
            Assert.Contains("bgmLabel: OFF", kept);
            Assert.Contains("sfxLabel: OFF", kept);
            // A second click flips music back to ON, showing the toggle works both ways after a
            // reload.
            Assert.Contains("bgmLabel: ON", next.Do("click OptionPopup.OnBgmButtonClicked", "show"));
            next.Do("click OptionPopup.OnCloseButtonClicked");

            // Each page replaces the options.
            string[] pages =
            {
                "OnCollectionButtonClicked", "popup CollectionPopup", "CollectionPopup.OnOkButtonClicked",
                "OnMissionListButtonClicked", "popup MissionListPopup", "MissionListPopup.OnOkButtonClicked",
                "OnLanguageButtonClicked", "popup LanguageSettingPopup", "LanguageSettingPopup.OnCancelButtonClicked",
                "OnTutorialButtonClicked", "popup TutorialPopup", "TutorialPopup.OnOkButtonClicked",
            };
            // Triples of options button, popup expected, and the command that closes that popup.
            for (int i = 0; i < pages.Length; i += 3)
            {
                // The options are opened again for each page, because opening a page replaces
                // them.
                string page = next.Do("click GameManager.OnOptionButtonClicked", "click OptionPopup." + pages[i], "show");
                Assert.Contains(pages[i + 1], page);
                Assert.DoesNotContain("popup OptionPopup", page);
                // Closing a page does not bring the options back either.
                Assert.DoesNotContain(pages[i + 1], next.Do("click " + pages[i + 2], "show"));
            }
            // Restore reports to the store log line; its result is not checked here.
            Assert.Contains("[store] restore: ", next.Do("click GameManager.OnOptionButtonClicked", "click OptionPopup.OnRestorePurchaseButtonClicked"));
            // The social button first tries the app's own link.
            Assert.Contains("[open url] fb://page/000000000000000", next.Do("click OptionPopup.OnSocialLinkButtonClicked"));

            // Restart starts a fresh board; save and go to the map keeps the game for the next visit.
            string restarted = next.Do("click OptionPopup.OnRestartButtonClicked", "wait 1", "show");
            // Restart from the options closes them and deals a fresh two-tower board, as the alert
            // path above does.
            Assert.DoesNotContain("popup OptionPopup", restarted);
            Assert.Equal(2, Cells(restarted).Count(c => c != "."));
            // Going to the map from the options saves the game in play before the scene changes.
            string map = next.Do("wait 3", "click GameManager.OnOptionButtonClicked", "click OptionPopup.OnGoMainButtonClicked", "wait 3", "show");
            Assert.Contains("== scene Map ==", map);
            // Archive and the save store cells column by column with rows reversed, so the values
            // are sorted before being compared with the board printed on screen.
            GameArchiveData saved = Newtonsoft.Json.JsonConvert.DeserializeObject<GameArchiveData>(Utility.loadValue<string>("game.archive.stage02.data"));
            Assert.Equal(Cells(restarted).Select(c => c == "." ? 0 : int.Parse(c)).OrderBy(v => v), saved.blockArchiveData.OrderBy(v => v));
        }

        [Fact]
        public void TheSocialLinkOpensTheWebPageOnlyWhenTheAppDidNotOpen()
        {
            Play play = Load("Game_Stage02");
            play.Do("click GameManager.OnOptionButtonClicked");
            // With no pause in between, the app is taken as not opened, and 1.5 seconds later the
            // web page is opened as well.
            string web = play.Do("click OptionPopup.OnSocialLinkButtonClicked", "wait 1.5");
            Assert.Contains("[open url] fb://page/000000000000000", web);
            Assert.Contains("[open url] https://www.facebook.com/", web);
            // The app opens: the game leaves the screen and comes back later.
            Assert.DoesNotContain("[open url] https://", play.Do("click OptionPopup.OnSocialLinkButtonClicked", "pause on", "pause off", "wait 1.5"));
        }

        [Fact]
        public void TheStoreListsItsPricesAPurchaseIsUnpaidUnlessApprovedThenTheItemsAreGrantedAndKept()
        {
            Play play = Load("Game_Stage02");
            string store = play.Do("click GameManager.OnStoreButtonClicked", "show");
            Assert.Contains("popup StorePopup", store);
            // Triples of product id, count label and price label, checked against the store's
            // lines by the loop.
            string[] prices = { "item_undo_5", "x5", "$0.99", "item_constructor_3", "x3", "$1.99", "item_cleaner_3", "x3", "$0.99", "item_vaccine_3", "x3", "$0.99", "item_all_3", "x3", "$2.99" };
            for (int i = 0; i < prices.Length; i += 3)
            {
                Assert.Contains(prices[i] + "/countLabel: " + prices[i + 1], store);
                Assert.Contains(prices[i] + "/priceLabel: " + prices[i + 2], store);
            }

            // Without approval the purchase ends unpaid: the store stays open and no vaccine is
            // granted.
            string unpaid = play.Do("click item_vaccine_3/IapPurchaseButton.OnPurchaseButtonClicked", "show");
            Assert.Contains("[store] purchase item_vaccine_3: unpaid", unpaid);
            Assert.Contains("popup StorePopup", unpaid);
            Assert.Equal(0, Count(unpaid, "Item_Vaccine"));

            // Only the next purchase of this product is approved.
            Store.ApproveNextPurchaseForTest("item_vaccine_3");
            string paid = play.Do("click item_vaccine_3/IapPurchaseButton.OnPurchaseButtonClicked", "show");
            Assert.Contains("[store] purchase item_vaccine_3: paid", paid);
            Assert.DoesNotContain("popup StorePopup", paid);
            // A paid purchase closes the store and adds three vaccines, and it leaves the undo
            // count at 0.
            Assert.Equal(3, Count(paid, "Item_Vaccine"));
            Assert.Equal(0, Count(paid, "Item_Undo"));
            // The granted items are saved: a reload on the same data folder still counts three.
            Assert.Equal(3, Count(Load("Game_Stage02", null, play.Data).Do("show"), "Item_Vaccine"));
        }

        [Fact]
        public void RemoveAdsHidesItselfOnceBoughtStaysHiddenAndComesBackThroughRestoreOnAnotherInstall()
        {
            Play play = Load("Map");
            Assert.Contains("button remove ads", play.Do("show"));
            // An unpaid purchase leaves the button in place.
            string unpaid = play.Do("click RemoveAdButton.OnPurchaseButtonClicked", "show");
            Assert.Contains("[store] purchase no_ads: unpaid", unpaid);
            Assert.Contains("button remove ads", unpaid);

            Store.ApproveNextPurchaseForTest("no_ads");
            // Once bought, the button is gone on the map, in a game scene and after a reload on
            // the same data folder.
            Assert.DoesNotContain("button remove ads", play.Do("click RemoveAdButton.OnPurchaseButtonClicked", "show"));
            Assert.DoesNotContain("button remove ads", play.Do("scene Game_Stage02", "wait 4", "show"));
            Assert.DoesNotContain("button remove ads", Load("Map", null, play.Data).Do("show"));

            // The store remembers what was bought: a clean install gets it back from the options' restore.
            Play other = Load("Game_Stage02");
            // A new data folder shows the button again until the options' restore returns no_ads
            // and hides it.
            Assert.Contains("button remove ads", other.Do("show"));
            string restored = other.Do("click GameManager.OnOptionButtonClicked", "click OptionPopup.OnRestorePurchaseButtonClicked", "show");
            Assert.Contains("IAPHelper :: restore : no_ads", restored);
            Assert.DoesNotContain("button remove ads", restored);
        }

        [Fact]
        public void TheCollectionShowsTheTowersBuiltAndTheZombiesMetWithTheNewOnesMarkedUntilSeen()
        {
            Play play = Load("Game_Stage02", () =>
            {
                // Two 8s merge on the first left swipe into a 16. With a best tower of 8 already
                // saved, that 16 is the new tower the collection marks.
                Archive("02", "8 8 . . / . . . . / . . . . / . . . .");
                PlayerPrefs.SetInt("max_tower_score_stage_02", 8);
            });
            // A newline is appended so that "button collection\n" matches only the plain label and
            // not "button collection, new".
            Assert.Contains("button collection\n", play.Do("show") + "\n");
            Assert.Contains("button collection, new", play.Do("swipe left", "wait 1", "show"));
            // A zombie wave is called and played for three seconds so that a zombie is met.
            play.Do("click GameManager.OnZombieWaveButtonClicked", "wait 3");

            string towers = play.Do("click GameManager.OnOptionButtonClicked", "click OptionPopup.OnCollectionButtonClicked", "show");
            Assert.Contains("collection tab towers", towers);
            Assert.Contains("card Guard Post: unlocked\n", towers);
            Assert.Contains("card Crossbow Tower: unlocked, new\n", towers);
            Assert.Contains("card Knife Tower: locked\n", towers);
            // Locked towers show the level that unlocks them.
            Assert.Contains("towerCollectionObjectSample/Lock/unlockLabel: Unlocks at level 5", towers);

            string zombies = play.Do("click CollectionPopup.OnZombieButtonClicked", "show");
            Assert.Contains("collection tab zombies", zombies);
            Assert.Contains("card Zombie: unlocked, new\n", zombies);
            Assert.Contains("card Runner: locked\n", zombies);
            // Each tab lists only its own kind: no tower card on the zombies tab and no zombie
            // that was not on this stage.
            Assert.DoesNotContain("card Crossbow", zombies);
            Assert.DoesNotContain("card Outer Zombie", zombies);

            // Seen, they are no longer new; what was met is kept.
            Assert.Contains("button collection\n", play.Do("click CollectionPopup.OnOkButtonClicked", "wait 0.2", "show") + "\n");
            // The zombies met are saved by their ids: here only the plain zombie.
            Assert.Equal(new List<string> { "Zombie_Normal" }, Utility.loadList<string>("zombie.collection_v2.file"));
            string again = play.Do("click GameManager.OnOptionButtonClicked", "click OptionPopup.OnCollectionButtonClicked", "click CollectionPopup.OnZombieButtonClicked", "show");
            Assert.Contains("card Zombie: unlocked\n", again);
        }

        [Fact]
        public void TheDailyBonusComesOnceADayAndGrantsWhatItSays()
        {
            // A save that has never taken the bonus: it comes by itself as the stage starts.
            Play play = Load("Game_Stage02", () => PlayerPrefs.DeleteKey("last_daily_bonus_day"));
            string bonus = play.Do("show");
            Assert.Contains("popup DailyBonusPopup", bonus);
            // The message reads "You got <item> x<n>.", so for "You got Cleaner x2." the item is
            // Cleaner and the amount is 2, taken after " x" with the final dot trimmed.
            string message = bonus.Split('\n').First(l => l.Contains("dailyBonusPopupSample(Clone)/labelMessage: "));
            string[] items = { "Undo", "Constructor", "Cleaner", "Vaccine" };
            string item = items.First(i => message.Contains("You got " + i + " x"));
            int amount = int.Parse(message.Substring(message.IndexOf(" x") + 2).TrimEnd('.'));
            Assert.InRange(amount, 1, 2);

            string granted = play.Do("click DailyBonusPopup.OnOkButtonClicked", "show");
            Assert.DoesNotContain("popup DailyBonusPopup", granted);
            // The data folder is new and holds none of that item, so after OK the count equals the
            // amount granted.
            Assert.Equal(amount, Count(granted, "Item_" + item));
            // The day taken is saved as the day of the year and compared the same way.
            Assert.Equal(DateTime.Now.DayOfYear, PlayerPrefs.GetInt("last_daily_bonus_day"));

            // Not again the same day; on another day it comes again.
            Assert.DoesNotContain("popup DailyBonusPopup", play.Do("scene Game_Stage02", "wait 4", "show"));
            // A saved day one before today counts as another day, so the bonus comes again.
            Play tomorrow = Load("Game_Stage02", () => PlayerPrefs.SetInt("last_daily_bonus_day", DateTime.Now.DayOfYear - 1), play.Data);
            Assert.Contains("popup DailyBonusPopup", tomorrow.Do("show"));
        }

        [Fact]
        public void TheRewardVideoAfterTheTruckOfferGrantsTheItemItsPopupShows()
        {
            Play play = Load("Game_Stage02");
            // Waiting out of play (ads are off, so it never drives in by itself), the truck takes no touch; in sight, it offers a video.
            Assert.DoesNotContain("popup", play.Do("tap RewardAdsTruck", "show"));
            // ShowRewardAdsObject brings the truck into sight, and a tap on it then asks about the
            // video.
            string offer = play.Do("click AdsManager.ShowRewardAdsObject", "wait 1", "tap RewardAdsTruck", "show");
            Assert.Contains("labelTitle: Reward", offer);
            Alert(offer, "Watch a video to get a free item?", false);

            // The video is ready (loaded as the game started): the player watches it to the end.
            string watched = play.Do("click GameAlertPopup.OnOkButtonClicked", "click AdsManager.ShowAds ItemRewardVideo", "wait 0.5", "show");
            Assert.Contains("[ads] showing rewarded video", watched);
            Assert.Contains("popup AdRewardPopup", watched);
            // The item's name is taken from the reward line, for example "Vaccine", and later read
            // back as the "Item_Vaccine" counter.
            string name = watched.Split('\n').First(l => l.Contains("adRewardPopupSample(Clone)/Reward/itemNameLabel: ")).Split(": ")[1];
            Assert.Contains("adRewardPopupSample(Clone)/Reward/amountLabel: x1", watched);
            // The reward is not granted until the popup's OK.
            Assert.Equal(0, Count(watched, "Item_" + name));

            string granted = play.Do("click AdRewardPopup.OnOkButtonClicked", "show");
            Assert.DoesNotContain("popup AdRewardPopup", granted);
            Assert.Equal(1, Count(granted, "Item_" + name));
        }

        [Fact]
        public void TheTowerContinueOfferComesWithABigBestTowerAndItsCardGrantsTheTowerPicked()
        {
            // A saved best tower of 512 on this stage brings the offer as a new game starts.
            Play play = Load("Game_Stage02", () => PlayerPrefs.SetInt("max_tower_score_stage_02", 512));
            string offer = play.Do("show");
            Assert.Contains("labelTitle: Special Reward", offer);
            Alert(offer, "Watch a video to start with a big tower?", false);

            string cards = play.Do("click GameAlertPopup.OnOkButtonClicked", "wait 4", "click AdsManager.ShowAds TowerContinueVideo", "wait 0.5", "show");
            Assert.Contains("popup TowerContinueRewardPopup", cards);
            // The cards first show their values face up, 256 among them.
            Assert.Contains("cards 256 ", cards);
            // After five seconds they are turned face down for the pick.
            Assert.Contains("cards ? ? ? (pick one)", play.Do("wait 5", "show"));

            string picked = play.Do("click TowerContinueRewardPopup.OnOpenRightCard", "show");
            string line = picked.Split('\n').First(l => l.StartsWith("cards "));
            // Exactly one card is marked with '*' as the one picked, and its value is read without
            // the mark, so "256*" gives "256".
            Assert.Equal(1, line.Count(c => c == '*'));
            string value = line.Split(' ').Skip(1).First(c => c.EndsWith("*")).TrimEnd('*');
            string board = play.Do("click TowerContinueRewardPopup.OnOkButtonClicked", "wait 0.5", "show");
            Assert.DoesNotContain("popup TowerContinueRewardPopup", board);
            // The tower picked is placed on the board.
            Assert.Contains(value, Cells(board));

            // Not after a saved game is resumed.
            play = Load("Game_Stage02", () => { PlayerPrefs.SetInt("max_tower_score_stage_02", 512); Archive("02", "2 . . . / . . . . / . . . . / . . . ."); });
            Assert.DoesNotContain("Special Reward", play.Do("show"));
        }

        [Fact]
        public void WithAdsOffNothingIsShownAndTheGameGoesOnWhileAdMobAnswersWhatAdsManagerAsks()
        {
            // The reward truck's time comes soon, to keep the test quick (the game's is 60 seconds after the first move).
            int truckTime = Config.REWARD_ADS_TIMES;
            Play play;
            try
            {
                Config.REWARD_ADS_TIMES = 3;
                play = Load("Game_Stage02");
                Assert.False(AdsManager.Instance.adEnabled);
                // The timer reaches 0, yet with ads off no video, truck or banner appears.
                string played = play.Do("swipe left", "wait 1", "swipe right", "wait 5", "show");
                Assert.Contains("RewardAdsAppearTimer => 0", played);
                Assert.DoesNotContain("it's time to apprear REWARDED VIDEO", played);
                Assert.DoesNotContain("reward truck in sight", played);
                Assert.DoesNotContain("banner shown", play.All);
            }
            finally
            {
                Config.REWARD_ADS_TIMES = truckTime;
            }
            // Restarting and pausing do not ask for an ad to load while ads are off.
            string restarted = play.Do("click GameManager.OnReStartGameButtonClicked", "click GameAlertPopup.OnOkButtonClicked", "pause on", "pause off", "wait 1", "show");
            Assert.DoesNotContain("AdsManager.LoadAd", restarted);
            Assert.Equal(2, Cells(restarted).Count(c => c != "."));

            // AdsAdMob loaded the placements as it woke; AdsManager asks it through IAdsPlatform.
            Assert.Contains("InterstitialAd ad loaded.YOUR_ANDROID_RETRY_INTERSTITIAL_AD_UNIT_ID", play.All);
            Assert.True(AdsManager.Instance.IsReady("RetryVideo"));
            // The last-shown time is set just before the show, so the minimum interval has not
            // passed afterwards.
            AdsManager.Instance.UpdateLastAdsShowTime();
            // The host's interstitial is skipped rather than watched, the game keeps running at
            // time scale 1, and the unit is loaded again so it is ready once more.
            string shown = play.Do("click AdsManager.ShowAds RetryVideo", "wait 0.2");
            Assert.Contains("[ads] showing interstitial YOUR_ANDROID_RETRY_INTERSTITIAL_AD_UNIT_ID", shown);
            Assert.Contains("AdsManager :: Ad skipped.", shown);
            Assert.Contains("[ads] loading interstitial YOUR_ANDROID_RETRY_INTERSTITIAL_AD_UNIT_ID", shown);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(AdsManager.Instance.IsExceedMinAdTime());
            Assert.True(AdsManager.Instance.IsReady("RetryVideo"));
            // AdsManager can ask for a placement to load on its own, here the game-over one.
            Assert.Contains("InterstitialAd ad loaded.YOUR_ANDROID_GAMEOVER", play.Do("click AdsManager.LoadAd GameOverVideo", "wait 0.2"));
        }

        [Fact]
        public void OnAnIPhoneAdMobLoadsAndShowsTheIosAdUnits()
        {
            try
            {
                // The platform is set before the scene loads because AdMob picks its ad units as
                // it wakes. finally puts it back to Linux for the tests that follow.
                Application.platform = RuntimePlatform.IPhonePlayer;
                Play play = Load("Game_Stage02");
                Assert.Contains("InterstitialAd ad loaded.YOUR_IOS_RETRY_INTERSTITIAL_AD_UNIT_ID", play.All);
                Assert.Contains("RewardVideo ad loaded.:YOUR_IOS_REWARDED_AD_UNIT_ID", play.All);
                Assert.True(AdsManager.Instance.IsReady("RetryVideo"));
                Assert.Contains("[ads] showing interstitial YOUR_IOS_RETRY_INTERSTITIAL_AD_UNIT_ID", play.Do("click AdsManager.ShowAds RetryVideo", "wait 0.2"));
            }
            finally
            {
                Application.platform = RuntimePlatform.LinuxPlayer;
            }
        }

        [Fact]
        public void GameOverShareTakesAScreenshotHandsItToTheShareSheetAndCloseReturnsToThePopup()
        {
            // Two 128s merge into a 256, which ends this stage and brings the game-over popup.
            Play play = Load("Game_Stage00", () => Archive("00", "128 128 . . / . . . . / . . . . / . . . ."));
            Assert.Contains("popup GameOverPopup", play.Do("swipe left", "wait 2", "show"));
            string share = play.Do("click GameOverPopup.OnShareButtonClicked", "show");
            // Share mode first shows the camera button and the score, and it hides the result
            // title.
            Assert.Contains("share mode: camera button", share);
            Assert.Contains("Share/Panel/Score: 256", share);
            Assert.DoesNotContain("Result/Title", share);

            string shot = play.Do("click GameOverPopup.OnCameraButtonClicked", "wait 0.2", "show");
            Assert.Contains("share mode: share button", shot);
            // The screenshot is written to the run's data folder.
            string file = Path.Combine(play.Data, "screenshot.png");
            Assert.True(File.Exists(file));

            // The share sheet receives the file path and the hashtag, and it keeps the last path.
            Assert.Contains("[share] " + file + " \"#Dead2048\"", play.Do("click GameOverPopup.OnSicalShareButtonClicked"));
            Assert.Equal(file, ShareSheet.lastFilePath);
            string back = play.Do("click GameOverPopup.OnCloseShareModeButtonClicked", "show");
            Assert.Contains("Result/Title: Town Saved!", back);
            Assert.DoesNotContain("share mode", back);
            // Leaving share mode returns to the result and deletes the screenshot.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void InShareModeTheCameraSlidesOnAfterASwipeStraightAcrossOrUpAndDown()
        {
            Play play = Load("Game_Stage00", () => Archive("00", "128 128 . . / . . . . / . . . . / . . . ."));
            play.Do("swipe left", "wait 2", "click GameOverPopup.OnShareButtonClicked");
            // The camera follows the finger while a horizontal drag is held.
            Assert.Contains("camera at -288 0", play.Do("hold 300 640", "hold 340 640", "hold 380 640", "show"));
            // After release it slides on in the direction of the swipe and stops where `show`
            // reports it a second later.
            Assert.Contains("camera at -2160 0", play.Do("release", "wait 1", "show"));
            // A vertical drag moves it along the other axis in the same way.
            Assert.Contains("camera at -2160 3840", play.Do("hold 380 640", "hold 380 600", "hold 380 560", "release", "wait 1", "show"));
        }

        [Fact]
        public void EventTrackingManagersEventsReachFacebookWithTheirParameters()
        {
            Play play = Load("Game_Stage02");
            // Only the events logged after this point are checked.
            int from = FB.Events.Count;
            // Bringing the truck, tapping it and declining the video log three rewardad events.
            // The restart logs tower and retry, and the approved purchase logs fb_mobile_purchase.
            play.Do("click AdsManager.ShowRewardAdsObject", "wait 1", "tap RewardAdsTruck", "click GameAlertPopup.OnCancelButtonClicked");
            play.Do("click GameManager.OnReStartGameButtonClicked", "click GameAlertPopup.OnOkButtonClicked", "wait 1");
            Store.ApproveNextPurchaseForTest("item_cleaner_3");
            play.Do("click GameManager.OnStoreButtonClicked", "click item_cleaner_3/IapPurchaseButton.OnPurchaseButtonClicked");
            List<FB.LoggedEvent> events = FB.Events.Skip(from).ToList();

            Assert.Equal(new[] { "rewardad", "rewardad", "rewardad", "tower", "retry", "fb_mobile_purchase" }, events.Select(e => e.Name).ToArray());
            Assert.Equal("plane on", events[0].Parameters["itemreward"]);
            // After the first event is removed, every index moves down by one: events[3] is the
            // retry event and events[4] the purchase.
            events.RemoveAt(0);
            Assert.Equal("plane touch", events[0].Parameters["itemreward"]);
            Assert.Equal("no", events[1].Parameters["itemreward"]);
            Assert.Equal("stage_2", events[1].Parameters["chapter"]);
            // The retry event sorts the move count into a band ("0~99" for no moves) and counts
            // waves, upgrades, hammer uses and coins, here all 0; its value is 1.
            Assert.Equal(new Dictionary<string, object> { { "move", "0~99" }, { "wave", "0" }, { "upgrade", "0" }, { "hammer", "0" }, { "coin", "0" }, { "chapter", "stage_2" } },
                events[3].Parameters);
            Assert.Equal(1f, events[3].Value);
            Assert.Equal("item_cleaner_3", events[4].Parameters["sku"]);
            Assert.Equal("USD", events[4].Parameters["fb_currency"]);
        }

        [Fact]
        public void APushNotificationIsScheduledWithItsIdRememberedAndRemovingCancelsIt()
        {
            Play play = new Play("Intro");
            // The recorded native calls are cleared so that index 0 is the first scheduling call.
            AndroidJavaObject.Calls.Clear();
            LocalNotification.AddPushNotification(DateTime.Now.AddHours(2), "Dead 2048", "alert");
            LocalNotification.AddPushNotification(DateTime.Now.AddHours(5), "Dead 2048", "review_popup_title");
            Dictionary<string, int> ids = Utility.loadDictionary<string, int>(LocalNotification.LOCAL_NOTIFICATION_FILE_NAME);
            // Each notification's id is saved under its message key, in the order they were added.
            Assert.Equal(new[] { "alert", "review_popup_title" }, ids.Keys.ToArray());

            AndroidJavaCall first = AndroidJavaObject.Calls[0];
            Assert.Equal("com.pribezo.utility.LocalNotificationManager", first.className);
            Assert.Equal("SetNotification", first.method);
            Assert.Equal(ids["alert"], first.args[0]);
            // The delay is passed in milliseconds: two hours is 7,200,000. The lower bound leaves
            // ten seconds for the time that passes between DateTime.Now here and the schedule
            // call.
            Assert.InRange((long)first.args[1], 7190000L, 7200000L);
            Assert.Equal("Dead 2048", first.args[2]);
            // The message key is looked up in the strings, so "alert" is sent as "Alert".
            Assert.Equal("Alert", first.args[3]);
            Assert.Equal("Do you enjoy the game? Please leave a review.", AndroidJavaObject.Calls[1].args[3]);

            LocalNotification.RemovePushNotification("alert");
            // Removing one message cancels the pending notification under its saved id and drops
            // that key from the save.
            Assert.Equal("CancelPendingNotification(" + ids["alert"] + ")", AndroidJavaObject.Calls.Last().method + "(" + AndroidJavaObject.Calls.Last().args[0] + ")");
            Assert.Equal(new[] { "review_popup_title" }, Utility.loadDictionary<string, int>(LocalNotification.LOCAL_NOTIFICATION_FILE_NAME).Keys.ToArray());

            AndroidJavaObject.Calls.Clear();
            LocalNotification.RemoveAllPushNotification();
            // Removing all cancels each saved id, here only the review one left, and deletes the
            // save file.
            Assert.Equal(new[] { "CancelPendingNotification" }, AndroidJavaObject.Calls.Select(c => c.method).ToArray());
            Assert.Equal(ids["review_popup_title"], AndroidJavaObject.Calls[0].args[0]);
            Assert.False(Utility.isValueStored(LocalNotification.LOCAL_NOTIFICATION_FILE_NAME));

            // Scheduling a message again moves its notification to the new time.
            LocalNotification.AddPushNotification(DateTime.Now.AddHours(2), "Dead 2048", "alert");
            int before = Utility.loadDictionary<string, int>(LocalNotification.LOCAL_NOTIFICATION_FILE_NAME)["alert"];
            AndroidJavaObject.Calls.Clear();
            LocalNotification.AddPushNotification(DateTime.Now.AddHours(3), "Dead 2048", "alert");
            // Scheduling a key that is already saved cancels its old id first and then sets a new
            // notification, and the save then holds the new call's id.
            Assert.Equal(new[] { "CancelPendingNotification", "SetNotification" }, AndroidJavaObject.Calls.Select(c => c.method).ToArray());
            Assert.Equal(before, AndroidJavaObject.Calls[0].args[0]);
            Assert.Equal(AndroidJavaObject.Calls[1].args[0], Utility.loadDictionary<string, int>(LocalNotification.LOCAL_NOTIFICATION_FILE_NAME)["alert"]);
        }
    }
}
