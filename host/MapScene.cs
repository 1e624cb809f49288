/*
 * Builds the stage map scene through SceneBuilder. Map adds the shared sound and camera objects
 * and the map's services, then the popups from MapPopups. It then builds the scroll view with five
 * stage buttons from StageButton, the passive skill icons and the map tutorial, handing each
 * component the objects it refers to. Every prefab the map clones is made by MapSample under the
 * Samples object, which is marked as an asset. Objects are found or made by path, so two calls
 * with the same path and type share one component. Scenes.Build runs Wiring.Wire over the built
 * objects only after Map returns.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The spacing between stage buttons: StageButton puts button i at y = 400·i and makes it
        /// 350 high, and the background's height and offset derive from it.
        /// </summary>
        private const int MapButtonHeight = 400;

        /// <summary>The stage map: a stage button per stage on a vertical scroll view, the passive skill icons, the map tutorial and the popups the map opens.</summary>
        private static void Map(SceneBuilder s)
        {
            Common(s);
            // Common has already put a tagged Camera on Main Camera, so Add returns that same
            // camera rather than a second one; PinchZoom and the landmarks follow it.
            Camera camera = s.Add<Camera>("Main Camera");
            camera.orthographic = true;
            camera.orthographicSize = 1f;
            s.Add<NotificationCenter>("Services/NotificationCenter");
            s.Add<UserDataTrackingManager>("Services/UserDataTrackingManager");
            s.Add<GameSpeedManager>("Services/GameSpeedManager");
            s.Add<EventTrackingManager>("Services/EventTrackingManager");
            // The map's ItemManager keeps the inventory the store grants to; the towers it selects are the Game scene's.
            Wiring.LeaveEmpty(s.Add<ItemManager>("Services/ItemManager"), "towerSelectUI");
            Ads(s);
            s.Add<UIRoot>("UI Root");
            s.Add<LoadingUIPannel>("UI Root/LoadingUIPannel");
            MapPopups(s);

            // The scroll view: its panel clips to the screen; a background widget covers every stage so that it stays within bounds.
            UIPanel panel = s.Add<UIPanel>("UI Root/Map/ScrollView");
            panel.SetRect(0f, 0f, 720f, 1280f);
            s.Add<UIScrollView>("UI Root/Map/ScrollView");
            UIWidget background = s.Add<UIWidget>("UI Root/Map/ScrollView/Background");
            background.width = 720;
            // Worked: 400·4 + 1280 = 2880 high, centred at y 800, so it spans −640 to 2240; the
            // first button (y 0) and the last (y 1600) can each sit mid-screen with 640, half the
            // 1280 panel, beyond them.
            background.height = MapButtonHeight * 4 + 1280;
            background.transform.localPosition = new Vector3(0f, MapButtonHeight * 2, 0f);
            s.Add<UIDragScrollView>("UI Root/Map/ScrollView/Background");
            s.Add<MapWaterSufaceEffect>("UI Root/Map/ScrollView/Water");
            // Two clouds: Cloud0 at (−200, 300), Cloud1 at (200, 900).
            for (int i = 0; i < 2; i++) s.Add<CloudObject>("UI Root/Map/ScrollView/Cloud" + i).transform.localPosition = new Vector3(-200f + 400f * i, 300f + 600f * i, 0f);
            // An empty marker left of the view, handed to MapSceneManager as
            // cloudeGenPositionObject below.
            s.Object("UI Root/Map/ScrollView/CloudGenPosition").transform.localPosition = new Vector3(-600f, 0f, 0f);

            MapSceneManager map = s.Add<MapSceneManager>("UI Root/Map");
            map.scrollviewPanel = panel;
            // mapPanel is the very object the MapSceneManager sits on.
            map.mapPanel = s.Object("UI Root/Map");
            map.cloudeGenPositionObject = s.Object("UI Root/Map/ScrollView/CloudGenPosition");
            map.cloudPrefabSample = MapSample<CloudObject>(s, "cloudPrefabSample").gameObject;
            map.mapModeButtonHeight = MapButtonHeight;
            map.scrollViewBottomOffMargin = 0f;
            // The buttons lie up the map in the order the stages open (TutorialButtonGuideUI points at list[2] for stage_01).
            map.mapModeButtonList = new List<MapModeButton>();
            EGameMode[] order = { EGameMode.Stage_00, EGameMode.Stage_02, EGameMode.Stage_01, EGameMode.Stage_03, EGameMode.Stage_04 };
            // Button i goes to y = 400·i, so Stage_00 is at 0 and Stage_04 at 1600.
            for (int i = 0; i < order.Length; i++) map.mapModeButtonList.Add(StageButton(s, order[i], i));
            MapSceneTutorialUI tutorialUI = s.Add<MapSceneTutorialUI>("UI Root/MapTutorialUI");
            // The widget goes on the same object as the tutorial UI.
            s.Add<UIWidget>("UI Root/MapTutorialUI");
            map.mapTutorialUI = tutorialUI;
            // The back key shares the map object and calls MapSceneManager by the method name in
            // this string, so the string must match OnBackKeyClicked.
            s.Add<BackKey>("UI Root/Map").onBackKey = new List<EventDelegate> { new EventDelegate(map, "OnBackKeyClicked") };

            PinchZoom pinch = s.Add<PinchZoom>("UI Root/Map/PinchZoom");
            pinch.camera = camera;
            // The UIScrollView added beside the panel, read back from the panel's object.
            pinch.scrollView = panel.GetComponent<UIScrollView>();
            s.Add<OrthographicSizeFollower>("UI Root/Map/ScrollView/Landmarks").camera = camera;
            s.Add<RemoveAdButton>("UI Root/Top/RemoveAdButton").sku = "no_ads";
            // The collider is what lets NGUI hand the button its touches.
            s.Add<BoxCollider>("UI Root/Top/RemoveAdButton");

            // Each key becomes both an icon's object name and its passiveType.
            string[] passives = { "unlock_slow", "unlock_splash", "attack_speed", "attack_range", "critical_chance", "zombie_cage_hp", "gold_zombie_chance", "start_coin" };
            for (int i = 0; i < passives.Length; i++)
            {
                PassiveSkillIcon icon = s.Add<PassiveSkillIcon>("UI Root/Passive/" + passives[i]);
                icon.passiveType = passives[i];
                // Eight icons 80 apart: x runs from −280 to 280, centred, on a row at y −560.
                icon.transform.localPosition = new Vector3(-280f + 80f * i, -560f, 0f);
            }

            MapSceneTutorialManager tutorial = s.Add<MapSceneTutorialManager>("UI Root/MapTutorial");
            tutorial.uiParent = s.Object("UI Root/MapTutorial");
            // The dialogue samples also carry a UIWidget, added through MapSample's extra types.
            tutorial.tutorialDialogueUiSample = MapSample<TutorialDialogUI>(s, "tutorialDialogueUiSample", typeof(UIWidget)).gameObject;
            tutorial.tutorialQuestionDialogueUiSample = MapSample<TutorialQuestionDialogUI>(s, "tutorialQuestionDialogueUiSample", typeof(UIWidget)).gameObject;
            tutorial.tutorialButtonGuideUiSample = MapSample<TutorialButtonGuideUI>(s, "tutorialButtonGuideUiSample").gameObject;
        }

        /// <summary>A stage button with its parts where the prefab has them: score labels under the score object, the lock sprite under the lock.</summary>
        private static MapModeButton StageButton(SceneBuilder s, EGameMode mode, int index)
        {
            // Each button's objects sit under a path named after its mode, such as UI
            // Root/Map/ScrollView/Stage_02.
            string path = "UI Root/Map/ScrollView/" + mode;
            MapModeButton b = s.Add<MapModeButton>(path);
            b.gameMode = mode;
            b.transform.localPosition = new Vector3(0f, MapButtonHeight * index, 0f);
            UIWidget widget = s.Add<UIWidget>(path);
            widget.width = 600;
            // 350 high, leaving a 50-unit gap before the next button.
            widget.height = MapButtonHeight - 50;
            // With UIDragScrollView a drag that starts on the button still scrolls the map.
            s.Add<UIDragScrollView>(path);
            b.titleObject = s.Object(path + "/Title");
            b.labelModeTitle = s.Add<UILabel>(path + "/Title/Title");
            b.scoreObject = s.Object(path + "/Score");
            b.labelMaxScore = s.Add<UILabel>(path + "/Score/MaxScore");
            b.labelMaxWaveTitle = s.Add<UILabel>(path + "/Score/MaxWaveTitle");
            b.labelMaxWave = s.Add<UILabel>(path + "/Score/MaxWave");
            b.totalMissionProgressObject = s.Add<TotalMissionProgressObjectForMap>(path + "/Score/MissionProgress");
            b.totalMissionProgressObject.progressBar = s.Add<UIProgressBar>(path + "/Score/MissionProgress/Bar");
            b.totalMissionProgressObject.progressLabel = s.Add<UILabel>(path + "/Score/MissionProgress/Label");
            // The lock object comes from a UIWidget at its path, unlike the plain objects around
            // it.
            b.lockObject = s.Add<UIWidget>(path + "/Lock").gameObject;
            b.lockSprite = s.Add<UISprite>(path + "/Lock/LockSprite");
            b.unlockConditionObject = s.Object(path + "/UnlockCondition");
            b.unlockConditionDescLabel = s.Add<UILabel>(path + "/UnlockCondition/Desc");
            b.updateDateObject = s.Object(path + "/UpdateDate");
            b.updateDateDescLabel = s.Add<UILabel>(path + "/UpdateDate/Desc");
            b.playObject = s.Object(path + "/Play");
            return b;
        }

        /// <summary>The popup manager and the popups the map opens, each sample carrying its popup's component.</summary>
        private static void MapPopups(SceneBuilder s)
        {
            PopupManager popups = s.Add<PopupManager>("UI Root/PopupManager");
            popups.popupUiParent = s.Object("UI Root/Popups");
            // currentPopup is named to Wiring so that the wiring pass after the build leaves it
            // unset.
            Wiring.LeaveEmpty(popups, "currentPopup");
            OptionPopup mapOption = MapSample<OptionPopup>(s, "mapOptionPopupSample");
            popups.mapOptionPopupSample = mapOption.gameObject;
            // Its buttons: none for what only a game serves (the collection and mission list it fills, restart, back to the map).
            foreach (string handler in new[] { "OnCloseButtonClicked", "OnBgmButtonClicked", "OnSfxButtonClicked", "OnAchievementButtonClicked", "OnLeaderBoardButtonClicked",
                "OnRestorePurchaseButtonClicked", "OnTutorialButtonClicked", "OnLanguageButtonClicked", "OnSocialLinkButtonClicked" })
                s.Add<UIButton>("Samples/mapOptionPopupSample/" + handler).onClick.Add(new EventDelegate(mapOption, handler));
            // A second OptionPopup sample, apart from mapOptionPopupSample, with no buttons built
            // for it here.
            popups.optionPopupSample = MapSample<OptionPopup>(s, "optionPopupSample").gameObject;
            popups.quitPopupSample = MapSample<QuitPopup>(s, "quitPopupSample").gameObject;
            popups.stageUnlockPopupSample = MapSample<StageUnlockUI>(s, "stageUnlockPopupSample", typeof(UIWidget)).gameObject;
            popups.tutorialPopupSample = MapSample<TutorialPopup>(s, "tutorialPopupSample").gameObject;
            HowToPages(s, "Samples/tutorialPopupSample");

            StorePopup store = MapSample<StorePopup>(s, "storePopupSample");
            store.iapPurchaseButtonList = new List<IapPurchaseButton>();
            // The same five SKUs as StoreSkus, here under Samples/storePopupSample; each becomes a
            // child button with a collider, listed in this order.
            foreach (string sku in new[] { "item_undo_5", "item_constructor_3", "item_cleaner_3", "item_vaccine_3", "item_all_3" })
            {
                IapPurchaseButton button = s.Add<IapPurchaseButton>("Samples/storePopupSample/" + sku);
                button.sku = sku;
                s.Add<BoxCollider>("Samples/storePopupSample/" + sku);
                store.iapPurchaseButtonList.Add(button);
            }
            popups.storePopupSample = store.gameObject;

            LanguageSettingPopup language = MapSample<LanguageSettingPopup>(s, "languagePopupSample");
            // The language row prefab is a sample too, so it is also under the marked Samples
            // object.
            language.languageSettingObjectPrefab = MapSample<LanguageSettingObject>(s, "languageSettingObjectPrefab");
            popups.languagePopupSample = language.gameObject;
        }

        /// <summary>A prefab (an asset, never awake in the scene) named after its field, carrying the component (and any others given).</summary>
        private static T MapSample<T>(SceneBuilder s, string name, params System.Type[] others) where T : Component
        {
            // Marked on every call, so whichever sample is made first, its parent is already
            // marked.
            Engine.MarkAsset(s.Object("Samples"));
            // Add reuses a T already on that path, so a second call with the same name returns the
            // first sample.
            T c = s.Add<T>("Samples/" + name);
            // The extra types skip that check and are added again on every call.
            foreach (System.Type t in others) c.gameObject.AddComponent(t);
            return c;
        }
    }
}
