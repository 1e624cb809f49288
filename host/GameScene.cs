using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The Game scenes: "Game" (Blitz) and "Game_Stage00" … "Game_Stage04", one stage of the game. The board (4 x 4 tiles)
    /// lies at the world origin; the camera looks straight down, turned so that the board's columns (+z) run up-right on
    /// the screen and its rows (-x) up-left, as the swipes read them. The zombie road (ZombieWay_01, TruckWay_01) passes the
    /// board's +z side to the cage; in Stage_01 a wall on the +x side keeps the outer zombies and the attack truck off the board.
    /// </summary>
    public static partial class Scenes
    {
        private static void Game(SceneBuilder s)
        {
            // The scene's name alone picks the stage's layout; a new stage scene not named here
            // gets the cage layout with waves.
            string name = Engine.ActiveScene;
            bool wallStage = name == "Game_Stage01";
            bool giantEnding = name == "Game_Stage04";
            // Blitz ("Game") and Stage00 have no waves, so they get no zombie truck, truck-disable
            // UI, truck move ways or townsfolk.
            bool waveStage = name != "Game" && name != "Game_Stage00";

            Common(s);
            Camera cam = Camera.main;
            cam.orthographic = true;
            cam.orthographicSize = 6f;
            // The camera follows targets by moving CameraMove in UI units times the orthographic size: the rig scales that to world units.
            // The rig holds it 20 above the board; the camera sits at its parent's origin (where ScreenShotCameraController puts it back).
            GameObject rig = s.Object("CameraRig");
            rig.transform.position = new Vector3(0f, 20f, 0f);
            // Looking down with (-1, 0, 1) as screen up puts +z up-right and -x up-left, the
            // diagonals Player.Swipe sends.
            rig.transform.rotation = Quaternion.LookRotation(Vector3.down, new Vector3(-1f, 0f, 1f));
            // At size 6 a move of 640 UI units becomes 640 × 6 × 2/1280 = 6 world units, half the
            // view's height.
            rig.transform.localScale = Vector3.one * (2f / 1280f);
            GameObject cameraMove = s.Object("CameraRig/CameraMove");
            // With worldPositionStays false the camera keeps its local pose, so it takes the rig's
            // height and turn, not its own world pose.
            cam.transform.SetParent(cameraMove.transform, false);

            // UI
            UIRoot uiRoot = s.Add<UIRoot>("UI Root");
            // The UI stands apart from the world, as under NGUI's own camera: the main camera's rays find only the world's colliders.
            uiRoot.transform.position = new Vector3(1000f, 0f, 0f);
            UIPanel uiPanel = s.Add<UIPanel>("UI Root");
            ScoreManager score = s.Add<ScoreManager>("Managers/ScoreManager");
            score.labelCurrentScore = s.Add<UILabel>("UI Root/Top/Score");
            score.labelHighScore = s.Add<UILabel>("UI Root/Top/Best");
            CoinManager coins = s.Add<CoinManager>("Managers/CoinManager");
            coins.coinLabel = s.Add<UILabel>("UI Root/Coins/Coin");
            ZombieWaveCanvas wave = s.Add<ZombieWaveCanvas>("UI Root/Wave");
            wave.waveCountLabel = s.Add<UILabel>("UI Root/Wave/Wave");
            wave.guageBarLabel = s.Add<UILabel>("UI Root/Wave/Left");
            wave.timeTitleLabel = s.Add<UILabel>("UI Root/Wave/LeftTitle");
            ZombieWaveButton waveButton = s.Add<ZombieWaveButton>("UI Root/Wave/CallButton");
            // The collider is what lets the call button take a touch.
            s.Add<BoxCollider>("UI Root/Wave/CallButton");
            waveButton.widget = s.Add<UISprite>("UI Root/Wave/CallButton");
            GameLifeUI life = Gauge<GameLifeUI>(s, "UI Root/Life");
            WallHpUI wall = Gauge<WallHpUI>(s, "UI Root/WallHp");
            BlitzTimeUI blitz = s.Add<BlitzTimeUI>("UI Root/BlitzTime");
            blitz.guageBarLabel = s.Add<UILabel>("UI Root/BlitzTime/Left");
            blitz.progressBar = s.Add<UIProgressBar>("UI Root/BlitzTime/Bar");

            UIControlManager ui = s.Add<UIControlManager>("Managers/UIControlManager");
            ui.topUI = s.Object("UI Root/Top");
            ui.coinUI = s.Object("UI Root/Coins");
            ui.waveUI = wave.gameObject;
            ui.gameLifeUI = life.gameObject;
            ui.wallHpUI = wall.gameObject;
            ui.blitzTimeUI = blitz.gameObject;
            ui.itemUI = s.Object("UI Root/Items");
            ui.skillUI = s.Object("UI Root/Skills");
            ui.tutorialUI = s.Add<TutorialUI>("UI Root/Tutorial").gameObject;
            s.Add<UIWidget>("UI Root/Tutorial");
            // The banners' sliding parts are their own (the generic wiring would hand them the missions panel, also a TransformBehaviour).
            ui.tutorialUI.GetComponent<TutorialUI>().aniObject = s.Add<TransformBehaviour>("UI Root/Tutorial/Panel");
            CurrentMissionUI missions = s.Add<CurrentMissionUI>("UI Root/Mission");
            ui.currentMissionUI = missions.gameObject;
            // Blitz has no missions: its panel holds no total progress.
            if (name == "Game") Wiring.LeaveEmpty(missions, nameof(CurrentMissionUI.totalMissionProgressObject));
            // The panel's own back key, on while it shows: the back key then closes it.
            missions.backKey = s.Add<BackKey>("UI Root/Mission");
            missions.backKey.onBackKey.Add(new EventDelegate(missions.OnOkButtonClicked));
            // Starts off because the panel starts hidden.
            missions.backKey.enabled = false;
            missions.missionObjectList = new List<CompleteMissionObject>();
            for (int i = 0; i < 3; i++)
            {
                // The three missions in play, as MissionManager hands them out.
                CompleteMissionObject mission = s.Add<CompleteMissionObject>("UI Root/Mission/Mission" + i);
                mission.missionTitleLabel = s.Add<UILabel>("UI Root/Mission/Mission" + i + "/Title");
                mission.progressLabel = s.Add<UILabel>("UI Root/Mission/Mission" + i + "/Progress");
                missions.missionObjectList.Add(mission);
            }
            // The towers' stats as the passives make them, one row per stat.
            missions.towerStatObjectList = new List<TowerStatObject>();
            // One row per ETowerStat value, in the enum's order. A new stat needs its own child
            // under "UI Root/Mission/Stats", named after it.
            foreach (ETowerStat stat in System.Enum.GetValues(typeof(ETowerStat)))
            {
                TowerStatObject row = s.Add<TowerStatObject>("UI Root/Mission/Stats/" + stat);
                row.towerStat = stat;
                missions.towerStatObjectList.Add(row);
            }
            ui.gameSpeedUI = s.Object("UI Root/GameSpeed");

            ItemManager items = s.Add<ItemManager>("Managers/ItemManager");
            items.itemUI = ui.itemUI;
            items.skillUI = ui.skillUI;
            items.itemButtonList = new List<ItemButton>();
            // itemButtonList keeps this order.
            foreach (EItemType type in new[] { EItemType.Item_Undo, EItemType.Item_Constructor, EItemType.Item_Cleaner, EItemType.Item_Vaccine, EItemType.Item_Hammer })
            {
                ItemButton button = s.Add<ItemButton>("UI Root/Items/" + type);
                // Set by reflection, which reaches the field whether or not it is public.
                SetField(button, "itemType", type);
                button.boxCollider = s.Add<BoxCollider>("UI Root/Items/" + type);
                button.itemCountLabel = s.Add<UILabel>("UI Root/Items/" + type + "/Count");
                items.itemButtonList.Add(button);
            }
            items.towerSelectUI = s.Add<ItemTowerSelectUI>("UI Root/TowerSelect");
            // Hidden until an item asks for a tower.
            items.towerSelectUI.gameObject.SetActive(false);

            SkillManager skills = s.Add<SkillManager>("Managers/SkillManager");
            skills.skillButtonList = new List<SkillButton>();
            foreach (ESkillType type in new[] { ESkillType.Skill_TowerDamage, ESkillType.Skill_TowerCriticalHit, ESkillType.Skill_AttackRange, ESkillType.Skill_RepairWall, ESkillType.Skill_ClearZombie })
            {
                SkillButton button = s.Add<SkillButton>("UI Root/Skills/" + type);
                button.type = type;
                s.Add<BoxCollider>("UI Root/Skills/" + type);
                button.priceLabel = s.Add<UILabel>("UI Root/Skills/" + type + "/Price");
                skills.skillButtonList.Add(button);
            }
            // The clear-zombie cut-scene: two war trucks shoot the outer zombies they pass, one down the road, one along the board's +x side.
            ClearZombieObject clearZombie = s.Add<ClearZombieObject>("World/ClearZombie");
            clearZombie.warTruckPrefabSample = Prefab<AttackTruck>(s, "warTruckPrefabSample");
            // Truck 1 runs along z = 2.5, beside the road at z = 3, from beyond the road's start
            // (x 6) past the cage (x -4.5).
            clearZombie.warTruck1StartPt = Point(s, "World/ClearZombie/Truck1Start", 9f, 2.5f);
            clearZombie.warTruck1EndPt = Point(s, "World/ClearZombie/Truck1End", -6f, 2.5f);
            // Truck 2 runs along x = 4.5, outside the board's +x edge at x 2, from z -4 to z 8.
            clearZombie.warTruck2StartPt = Point(s, "World/ClearZombie/Truck2Start", 4.5f, -4f);
            clearZombie.warTruck2EndPt = Point(s, "World/ClearZombie/Truck2End", 4.5f, 8f);
            skills.clearZombieSkillAnimation = clearZombie;

            TowerInfoUI towerInfo = s.Add<TowerInfoUI>("UI Root/TowerInfo");
            towerInfo.infoNameLabel = s.Add<UILabel>("UI Root/TowerInfo/Names");
            towerInfo.infoValueLabel = s.Add<UILabel>("UI Root/TowerInfo/Values");
            StageTargetUI stageTarget = s.Add<StageTargetUI>("UI Root/StageTarget");
            stageTarget.aniObject = s.Add<TransformBehaviour>("UI Root/StageTarget/Panel");
            stageTarget.titleLabel = s.Add<UILabel>("UI Root/StageTarget/Panel/Title");
            stageTarget.targetLael = s.Add<UILabel>("UI Root/StageTarget/Panel/Target");

            UIDamageEffectPanel damage = s.Add<UIDamageEffectPanel>("UI Root/DamageEffects");
            damage.camera = cam;
            damage.uiRoot = uiRoot;
            damage.blockValueEffectLabelPrefab = Effect<UILabel>(s, "blockValueEffectLabelPrefab", 0.75f);
            damage.comboEffectLabelPrefab = Effect<UILabel>(s, "comboEffectLabelPrefab", 0.75f);
            // The perfect label stays three times as long as the plain ones (2.25 against 0.75).
            damage.perfectEffectLabelPrefab = Effect<UILabel>(s, "perfectEffectLabelPrefab", 2.25f);
            damage.normalDamageLabelPrefab = Effect<UILabel>(s, "normalDamageLabelPrefab", 0.75f);
            damage.criticalDamageLabelPrefab = Effect<UILabel>(s, "criticalDamageLabelPrefab", 1f);
            damage.damageUpgradeEffectLabelPrefab = Effect<UILabel>(s, "damageUpgradeEffectLabelPrefab", 1f);
            damage.criticalUpgradeEffectLabelPrefab = Effect<UILabel>(s, "criticalUpgradeEffectLabelPrefab", 1f);
            damage.uiZombieHealthPrefab = Prefab<UIZombieHealth>(s, "uiZombieHealthPrefab").GetComponent<UIZombieHealth>();
            damage.uiZombieHealthPrefab.frontProgress = Bar(s, "Prefabs/uiZombieHealthPrefab/Front");
            damage.uiZombieHealthPrefab.middleProgress = Bar(s, "Prefabs/uiZombieHealthPrefab/Middle");
            damage.uiExplosionTimerPrefab = Prefab<UIExplosionTimer>(s, "uiExplosionTimerPrefab").GetComponent<UIExplosionTimer>();
            s.Add<UIWidget>("Prefabs/uiExplosionTimerPrefab");
            // Only wave stages have a truck to disable.
            if (waveStage) s.Add<TruckDisableUI>("UI Root/TruckDisable").uiDamageEffectPanel = damage;

            // The services every Game scene holds.
            s.Add<NotificationCenter>("Managers/NotificationCenter");
            s.Add<UserDataTrackingManager>("Managers/UserDataTrackingManager");
            s.Add<GameSpeedManager>("Managers/GameSpeedManager");
            s.Add<EventTrackingManager>("Managers/EventTrackingManager");
            s.Add<UserInputController>("Managers/UserInputController");
            s.Add<NativeShareManager>("Managers/NativeShareManager");
            s.Add<AdsBannerManager>("Managers/AdsBannerManager");
            s.Add<GameArchiveManager>("Managers/GameArchiveManager");
            TutorialManager tutorial = s.Add<TutorialManager>("Managers/TutorialManager");
            tutorial.uiParent = s.Object("UI Root/TutorialDialogs");
            tutorial.tutorialDialogueUiSample = Prefab<TutorialDialogUI>(s, "tutorialDialogueUiSample");
            tutorial.tutorialSwifeGuideUiSample = Prefab<TutorialSwifeGuideUI>(s, "tutorialSwifeGuideUiSample");
            tutorial.tutorialSkillGuideUiSample = Prefab<TutorialSkillGuideUI>(s, "tutorialSkillGuideUiSample");
            foreach (string sample in new[] { "tutorialDialogueUiSample", "tutorialSwifeGuideUiSample", "tutorialSkillGuideUiSample" }) s.Add<UIWidget>("Prefabs/" + sample);
            tutorial.tutorialDialogueUiSample.GetComponent<TutorialDialogUI>().aniObject = s.Add<TransformBehaviour>("Prefabs/tutorialDialogueUiSample/Panel");
            MissionUIManager missionUi = s.Add<MissionUIManager>("Managers/MissionUIManager");
            missionUi.uiParent = s.Object("UI Root/MissionDialogs");
            missionUi.completedMissionObjectSample = Prefab<CompleteMissionObject>(s, "completedMissionObjectSample");
            PopupManager popups = s.Add<PopupManager>("Managers/PopupManager");
            popups.popupUiParent = s.Object("UI Root/Popups");
            // No popup is open at the start. Player.Swipe reads this field to find an open popup's
            // pages.
            Wiring.LeaveEmpty(popups, nameof(PopupManager.currentPopup));
            PopupSamples(s, popups);
            // Must follow PopupSamples: it fills the mission list and tutorial popup prefabs that
            // PopupSamples creates.
            MissionAndTutorialSamples(s, popups);

            // The board.
            TileManager tiles = s.Add<TileManager>("Managers/TileManager");
            tiles.centerOfTiles = s.Object("World/Board");
            tiles.tileParent = s.Object("World/Board/Tiles");
            tiles.battleFieldParent = s.Object("World/Board/BattleField");
            tiles.towerInfoUI = towerInfo;
            tiles.tilePrefabSample = TilePrefab();
            s.Add<BoxCollider>("World/InfoButton").size = new Vector3(1.2f, 0.1f, 1.2f);
            // At x 5.3 the info button lies off the board, whose 4 x 4 tiles span -2 to 2.
            s.Object("World/InfoButton").transform.position = new Vector3(5.3f, 0f, -1.8f);
            s.Add<BlockManager>("Managers/BlockManager").blockParent = s.Object("World/Board/Blocks");

            // The zombies' world: the road past the board (ZombieWay_01, TruckWay_01), the cage or the wall.
            ZombieManager zombies = s.Add<ZombieManager>("Managers/ZombieManager");
            zombies.zombieLayoutParent = s.Object("World/Zombies");
            // Must match ZombieWay_01's first point (6, 3), where the road starts.
            zombies.zombieReadyPosObject = Point(s, "World/ZombieReadyPos", 6f, 3f);
            zombies.dropZombieReadyPosObject = Point(s, "World/DropZombieReadyPos", 0f, 8f);
            zombies.dropZombieAppearPosObject = Point(s, "World/DropZombieAppearPos", 0f, 5f);
            // Must match ZombieWay_01's last point and the cage (-4.5, 0.5).
            zombies.goalPosObject = Point(s, "World/GoalPos", -4.5f, 0.5f);
            // Both regen points lie at x 5.5, outside the wall of Stage_01 (x 3.5).
            zombies.outZombieRegenPosList = new List<GameObject> { Point(s, "World/OuterRegen/0", 5.5f, 1f), Point(s, "World/OuterRegen/1", 5.5f, 2.5f) };
            zombies.zombieWaveTrail = s.Object("World/ZombieWaveTrail");
            s.Add<ZombieWaveArrowTrail>("World/ZombieWaveTrail");
            s.Add<TrailRenderer>("World/ZombieWaveTrail");
            zombies.zombieWaveTrail.SetActive(false);
            // Straight down the road at z = 3, then a diagonal from (-3, 3) into the cage.
            Way(s, "World/ZombieWay_01", new Vector2(6f, 3f), new Vector2(2f, 3f), new Vector2(-3f, 3f), new Vector2(-4.5f, 0.5f));
            // The infected truck's rush: down the road to the cage, or in Stage_01 from outside into the wall.
            if (wallStage) Way(s, "World/TruckWay_01", new Vector2(8f, 0.5f), new Vector2(5.5f, 0.5f), new Vector2(3.8f, 0.5f));
            else Way(s, "World/TruckWay_01", new Vector2(6f, 2.8f), new Vector2(-3f, 2.8f), new Vector2(-4.5f, 0.5f));
            GameObject attackLine = s.Object("World/InnerAttackLine");
            // Steps (-0.3, +0.2) from (-3.8, 0): (-3.8, 0), (-4.1, 0.2), (-4.4, 0.4), toward the
            // cage at (-4.5, 0.5).
            for (int i = 0; i < 3; i++) Point(s, "World/InnerAttackLine/" + i, -3.8f - 0.3f * i, 0.2f * i);
            // These stay null in the wall stage. GameManager then keeps its own values (see the
            // end of this method).
            Animator warTruck = null;
            GameObject attackStartPoint = null;
            if (wallStage)
            {
                // The wall stands between the outer zombies and the board; the zombie truck drives up to it with each wave.
                wall.wallMeshRenderer = s.Add<MeshRenderer>("World/Wall");
                s.Object("World/Wall").transform.position = new Vector3(3.5f, 0f, 1f);
                // The boundary spans z -2.5 to 4.5, covering the board (z -2 to 2) and the road at
                // z 3.
                zombies.wallBoundaryList = new List<GameObject> { Point(s, "World/WallBoundary/0", 3.5f, -2.5f), Point(s, "World/WallBoundary/1", 3.5f, 4.5f) };
                // Each way starts where the last one ends: in to x 5, back to 5.5, out to 9.
                Way(s, "World/TruckMoveIn", new Vector2(9f, 1f), new Vector2(5f, 1f));
                Way(s, "World/TruckMoveBack", new Vector2(5f, 1f), new Vector2(5.5f, 1f));
                Way(s, "World/TruckMoveOut", new Vector2(5.5f, 1f), new Vector2(9f, 1f));
            }
            else if (waveStage)
            {
                // The zombie truck parks at the road's start, where the wave's zombies get off.
                Way(s, "World/TruckMoveIn", new Vector2(10f, 3.6f), new Vector2(6.5f, 3.6f));
                Way(s, "World/TruckMoveBack", new Vector2(6.5f, 3.6f), new Vector2(7f, 3.6f));
                Way(s, "World/TruckMoveOut", new Vector2(7f, 3.6f), new Vector2(10f, 3.6f));
            }
            if (waveStage) s.Add<ZombieTruck>("World/ZombieTruck");
            if (!wallStage)
            {
                // The cage, and the war truck that throws its zombies onto the board.
                zombies.cage = Point(s, "World/Cage", -4.5f, 0.5f);
                warTruck = s.Add<Animator>("World/WarTruck");
                warTruck.runtimeAnimatorController = Animators.WarTruck();
                warTruck.transform.position = new Vector3(-3.5f, 0f, -1f);
                // The attack start point is 0.5 along +z from the truck at (-3.5, -1).
                attackStartPoint = Point(s, "World/WarTruck/AttackStartPoint", -3.5f, -0.5f);
            }

            EffectManager effects = s.Add<EffectManager>("Managers/EffectManager");
            effects.effectParent = s.Object("World/Effects");
            // Every public GameObject field ending in "Prefab" gets an effect prefab named after
            // it with a 1-second time. This must come before the lines below, which reach those
            // prefabs through the fields.
            foreach (FieldInfo f in typeof(EffectManager).GetFields())
                if (f.FieldType == typeof(GameObject) && f.Name.EndsWith("Prefab")) f.SetValue(effects, Effect<AutoDestoryEffect>(s, f.Name, 1f).gameObject);
            // Carry returns the component already there or adds one, so the coin's model is the
            // TransformBehaviour on the prefab itself.
            Carry<CoinEffect>(effects.coinEffectPrefab).model = Carry<TransformBehaviour>(effects.coinEffectPrefab);
            Carry<BlockDestroyParticleEffect>(effects.blockDestroyEffectPrefab);
            Carry<TrailRenderer>(effects.zombieSlowEffectPrefab);
            // Turned off, so these two do not end on the one-second time given above.
            effects.towerSleepEffectPrefab.GetComponent<AutoDestoryEffect>().enabled = false;
            effects.attackSpeedEffectPrefab.GetComponent<AutoDestoryEffect>().enabled = false;
            // The exploder's blast radius follows it until it goes; the blood pool spreads to the radius.
            Carry<ExplosionRadiusEffect>(effects.explosionRadiusEffectPrefab);
            effects.explosionRadiusEffectPrefab.GetComponent<AutoDestoryEffect>().enabled = false;
            Carry<GroundBloodExploder>(effects.exploderGroundBloodEffectPrefab);

            // The townsfolk of a town under attack, wandering about; the road points they could walk (one per tile corner).
            if (waveStage)
            {
                NpcManager npcs = s.Add<NpcManager>("World/Npcs");
                npcs.roadParent = s.Object("World/Npcs/Road");
                npcs.npcList = new List<Npc>();
                for (int i = 0; i < 2; i++)
                {
                    Npc npc = s.Add<Npc>("World/Npcs/Npc" + i);
                    // i = 0 gives z -1.5, i = 1 gives z 1.5, both at x -5, off the board's -x
                    // edge.
                    npc.transform.position = new Vector3(-5f, 0f, -1.5f + 3f * i);
                    npc.animator = s.Add<Animator>("World/Npcs/Npc" + i + "/Model");
                    npc.animator.runtimeAnimatorController = Animators.Npc();
                    npcs.npcList.Add(npc);
                }
            }

            CameraEffectController cameraEffect = s.Add<CameraEffectController>("Managers/CameraEffectController");
            cameraEffect.camera = cam;
            cameraEffect.cameraMove = cameraMove;
            cameraEffect.uiRoot = uiRoot;
            cameraEffect.uiPanel = uiPanel;
            // The screenshot mode's camera pans over the town, up to half a screen beyond each edge of the view.
            System.Func<string, float, float, GameObject> bound = (side, x, y) =>
            {
                GameObject go = s.Object("World/CameraBounds/" + side);
                // Depth 20 is the rig's height above the board, so each bound lands on the board's
                // plane. This needs the camera already placed in its rig.
                go.transform.position = cam.ScreenToWorldPoint(new Vector3(x, y, 20f));
                return go;
            };
            // The numbers assume a 720 x 1280 screen: -360 and 1080 lie half its width outside,
            // 1920 and -640 half its height.
            cameraEffect.cameraBoundaryObjectLeft = bound("Left", -360f, 640f);
            cameraEffect.cameraBoundaryObjectRight = bound("Right", 1080f, 640f);
            cameraEffect.cameraBoundaryObjectTop = bound("Top", 360f, 1920f);
            cameraEffect.cameraBoundaryObjectBottom = bound("Bottom", 360f, -640f);

            EndingCinema ending = s.Add<EndingCinema>("World/EndingCinema");
            ending.uiPanel = uiPanel;
            ending.innerAttakLine = attackLine;
            // The create point is the road's start and the run point its bend, as in ZombieWay_01.
            ending.createPoint = Point(s, "World/EndingCinema/CreatePoint", 6f, 3f);
            ending.runPoint = Point(s, "World/EndingCinema/RunPoint", -3f, 3f);
            // Only Stage04 has actors of its own; other stages leave the list as EndingCinema has
            // it.
            if (giantEnding) ending.cinemaActorList = new List<CinemaActor> { GiantActor(s) };
            // Hidden until the ending plays.
            ending.gameObject.SetActive(false);

            s.Add<BackKey>("Managers/BackKey");
            // Needs tiles and cam, so it comes after both.
            GameObject removeAdButton = GamePopupParts(s, popups, tiles, cam);

            // Last, so that its Start (which starts the game) runs after the Starts of the managers it resets.
            GameManager game = s.Add<GameManager>("Managers/GameManager");
            game.removeAdButtonObject = removeAdButton;
            game.mainCamera = cam;
            game.endingCinema = ending;
            game.zombieWaveCanvas = wave;
            game.gameLifeUI = life;
            game.wallHpUI = wall;
            game.blitzTimer = blitz;
            game.stageTargetUi = stageTarget;
            game.tutorialUi = ui.tutorialUI.GetComponent<TutorialUI>();
            if (warTruck != null) game.warTruckAnimator = warTruck;
            if (attackStartPoint != null) game.attackStartPoint = attackStartPoint;
            // Wired only here, once GameManager exists, to the back key added above.
            s.Object("Managers/BackKey").GetComponent<BackKey>().onBackKey.Add(new EventDelegate(game.OnBackKeyClicked));
        }

        /// <summary>The tile prefab, set by hand: a tile starts empty (the generic wiring would give it a placeholder block).</summary>
        private static GameObject TilePrefab()
        {
            GameObject go = Engine.MarkAsset(new GameObject("tilePrefabSample"));
            // A flat 1 x 1 collider, one tile's cell on the board.
            go.AddComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 1f);
            Tile tile = go.AddComponent<Tile>();
            GameObject plate = new GameObject("Plate");
            plate.transform.SetParent(go.transform, false);
            tile.plateMeshRender = plate.AddComponent<MeshRenderer>();
            // The materials are listed in stage order, stage01 to stage03.
            tile.materialList = new List<Material> { Prefabs.Plate("stage01"), Prefabs.Plate("stage02"), Prefabs.Plate("stage03") };
            return go;
        }

        /// <summary>A HUD gauge (life, wall HP) with its bar and label.</summary>
        private static T Gauge<T>(SceneBuilder s, string path) where T : Component
        {
            T gauge = s.Add<T>(path);
            UIProgressBar bar = Bar(s, path + "/Bar");
            UILabel label = s.Add<UILabel>(path + "/Label");
            // The bar and label fields are declared separately on each gauge type. Any other T
            // gets both built but not wired.
            if (gauge is WallHpUI wall) { wall.progressBar = bar; wall.guageBarLabel = label; }
            if (gauge is GameLifeUI life) { life.progressBar = bar; life.guageBarLabel = label; }
            return gauge;
        }

        /// <summary>A progress bar with the sprite it fills.</summary>
        private static UIProgressBar Bar(SceneBuilder s, string path)
        {
            UIProgressBar bar = s.Add<UIProgressBar>(path);
            bar.foregroundWidget = s.Add<UISprite>(path + "/Foreground");
            return bar;
        }

        /// <summary>The popups PopupManager opens, each a prefab carrying its popup component.</summary>
        private static void PopupSamples(SceneBuilder s, PopupManager popups)
        {
            popups.gameOverPopupSample = Prefab<GameOverPopup>(s, "gameOverPopupSample");
            // The result page and the share page (shown one at a time), each with its labels.
            GameOverPopup over = popups.gameOverPopupSample.GetComponent<GameOverPopup>();
            // The result and share pages share the prefab root and differ only in these prefixes.
            const string result = "Prefabs/gameOverPopupSample/Result/", share = "Prefabs/gameOverPopupSample/Share/";
            over.gameOverPopupObject = s.Object("Prefabs/gameOverPopupSample/Result");
            over.popupTitleLabel = s.Add<UILabel>(result + "Title");
            over.scoreLabel = s.Add<UILabel>(result + "Score");
            over.timeLabel = s.Add<UILabel>(result + "Time");
            over.turnLable = s.Add<UILabel>(result + "Turns");
            over.zombieKillLabel = s.Add<UILabel>(result + "Kills");
            over.newRecordObject = s.Object(result + "NewRecord");
            over.buttonOk = s.Add<UIButton>(result + "Retry");
            over.buttonContinue = s.Add<UIButton>(result + "Continue");
            over.sharePopupObject = s.Object("Prefabs/gameOverPopupSample/Share");
            over.sharePannelObject = s.Object(share + "Panel");
            over.shareScoreLabel = s.Add<UILabel>(share + "Panel/Score");
            over.shareTimeLabel = s.Add<UILabel>(share + "Panel/Time");
            over.shareTurnLable = s.Add<UILabel>(share + "Panel/Turns");
            over.shareZombieKillLabel = s.Add<UILabel>(share + "Panel/Kills");
            over.shareZombieWaveLabel = s.Add<UILabel>(share + "Panel/Wave");
            popups.storePopupSample = Prefab<StorePopup>(s, "storePopupSample");
            popups.optionPopupSample = Prefab<OptionPopup>(s, "optionPopupSample");
            popups.gameAlertPopupSample = Prefab<GameAlertPopup>(s, "gameAlertPopupSample");
            popups.tutorialPopupSample = Prefab<TutorialPopup>(s, "tutorialPopupSample");
            popups.towerTutorialPopupSample = Prefab<TowerTutorialPopup>(s, "towerTutorialPopupSample");
            popups.collectionPopupSample = Prefab<CollectionPopup>(s, "collectionPopupSample");
            popups.dailyBonusPopupSample = Prefab<DailyBonusPopup>(s, "dailyBonusPopupSample");
            popups.missionListPopupSample = Prefab<MissionListPopup>(s, "missionListPopupSample");
            popups.tutorialRewardPopupSample = Prefab<TutorialRewardPopup>(s, "tutorialRewardPopupSample");
            popups.quitPopupSample = Prefab<QuitPopup>(s, "quitPopupSample");
            popups.languagePopupSample = Prefab<LanguageSettingPopup>(s, "languagePopupSample");
            popups.gameGiveUpPopupSample = Prefab<GameGiveUpPopup>(s, "gameGiveUpPopupSample");
            GameGiveUpPopup giveUp = popups.gameGiveUpPopupSample.GetComponent<GameGiveUpPopup>();
            giveUp.gameLifeUI = Gauge<GameLifeUI>(s, "Prefabs/gameGiveUpPopupSample/Life");
            giveUp.wallHpUI = Gauge<WallHpUI>(s, "Prefabs/gameGiveUpPopupSample/WallHp");
            popups.towerContinueRewardPopupSample = Prefab<TowerContinueRewardPopup>(s, "towerContinueRewardPopupSample");
            popups.stageUnlockPopupSample = Prefab<StageUnlockUI>(s, "stageUnlockPopupSample");
            popups.stageUnlockPopupSample.GetComponent<StageUnlockUI>().aniObject = s.Add<TransformBehaviour>("Prefabs/stageUnlockPopupSample/Panel");
            popups.adRewardPopupSample = Prefab<AdRewardPopup>(s, "adRewardPopupSample");
        }

        /// <summary>The parts the mission list and the tutorial reward popups fill: the list's row prefab, the reward's item slots
        /// (as many as a tutorial gives); and the how-to popup's pages.</summary>
        private static void MissionAndTutorialSamples(SceneBuilder s, PopupManager popups)
        {
            popups.missionListPopupSample.GetComponent<MissionListPopup>().missionObjectSample = Prefab<MissionObject>(s, "missionObjectSample");
            TutorialRewardPopup reward = popups.tutorialRewardPopupSample.GetComponent<TutorialRewardPopup>();
            SetField(reward, "rewardObject", s.Object("Prefabs/tutorialRewardPopupSample/Rewards"));
            reward.itemList = new List<TutorialRewardItem>();
            for (int i = 0; i < 3; i++) reward.itemList.Add(s.Add<TutorialRewardItem>("Prefabs/tutorialRewardPopupSample/Rewards/Item" + i));
            HowToPages(s, "Prefabs/tutorialPopupSample");
        }

        /// <summary>The how-to popup (the map's and the game's): its pages side by side in a scroll view that clips to one page
        /// (a drag on a page moves them), and a pager dot per page, the first lit as it opens.</summary>
        internal static void HowToPages(SceneBuilder s, string path)
        {
            const int pageWidth = 544, pageHeight = 700;
            TutorialPopup howTo = s.Add<TutorialPopup>(path);
            // The panel's rect is one page, so only one page shows at a time.
            s.Add<UIPanel>(path + "/Scroll").SetRect(0f, 0f, pageWidth, pageHeight);
            howTo.scroll = s.Add<UIScrollView>(path + "/Scroll");
            howTo.pager = new List<UISprite>();
            for (int i = 0; i < 3; i++)
            {
                UIWidget page = s.Add<UIWidget>(path + "/Scroll/Page" + i);
                page.width = pageWidth;
                page.height = pageHeight;
                // Page i sits at x = 544 × i: 0, 544, 1088, side by side.
                page.transform.localPosition = new Vector3(pageWidth * i, 0f, 0f);
                // Lets a drag on the page move the scroll view.
                s.Add<UIDragScrollView>(path + "/Scroll/Page" + i);
                howTo.pager.Add(s.Add<UISprite>(path + "/Pager/Dot" + i));
            }
        }

        /// <summary>The stage-4 ending's giant: it walks its waypoints and smashes the towers at the [Attack] points.</summary>
        private static CinemaActor GiantActor(SceneBuilder s)
        {
            CinemaActor actor = s.Add<CinemaActor>("World/EndingCinema/Giant");
            actor.giantZombie = s.Add<Zombie>("World/EndingCinema/Giant/Zombie");
            s.Add<ZombieAnimationController>("World/EndingCinema/Giant/Zombie");
            actor.waypoint = s.Object("World/EndingCinema/Giant/Waypoint");
            // The giant walks the diagonal from (4, -3) to (-4, 3), across the board.
            Point(s, "World/EndingCinema/Giant/Waypoint/Start", 4f, -3f);
            // Both attack points, at (1.6, -1.6) and (-1.6, 1.6), lie on the board, inside ±2.
            Point(s, "World/EndingCinema/Giant/Waypoint/[Attack]0", 1.6f, -1.6f);
            Point(s, "World/EndingCinema/Giant/Waypoint/[Attack]1", -1.6f, 1.6f);
            Point(s, "World/EndingCinema/Giant/Waypoint/End", -4f, 3f);
            actor.coordsList = new List<Vector2> { new Vector2(0f, 0f), new Vector2(3f, 3f) };
            // Inactive until the ending shows it.
            actor.gameObject.SetActive(false);
            return actor;
        }

        /// <summary>A prefab (an asset, never in the scene) under "Prefabs", carrying T.</summary>
        private static GameObject Prefab<T>(SceneBuilder s, string name) where T : Component
        {
            Engine.MarkAsset(s.Object("Prefabs"));
            s.Add<T>("Prefabs/" + name);
            // Returns the GameObject, not T: callers needing T call GetComponent.
            return s.Object("Prefabs/" + name);
        }

        /// <summary>An effect prefab carrying T that goes back to the pool after its time.</summary>
        private static T Effect<T>(SceneBuilder s, string name, float duration) where T : Component
        {
            GameObject go = Prefab<T>(s, name);
            s.Add<AutoDestoryEffect>("Prefabs/" + name).duration = duration;
            return go.GetComponent<T>();
        }

        private static T Carry<T>(GameObject go) where T : Component { return go.GetComponent<T>() ?? go.AddComponent<T>(); }

        private static GameObject Point(SceneBuilder s, string path, float x, float z)
        {
            GameObject go = s.Object(path);
            // The second coordinate is world z. Every point lies on the ground, y = 0.
            go.transform.position = new Vector3(x, 0f, z);
            return go;
        }

        /// <summary>A MoveWay: its children are the points walked in order (x, z on the ground).</summary>
        private static void Way(SceneBuilder s, string path, params Vector2[] points)
        {
            s.Add<MoveWay>(path);
            // The children are named P0, P1, … in walking order.
            for (int i = 0; i < points.Length; i++) Point(s, path + "/P" + i, points[i].x, points[i].y);
        }

        private static void SetField(object target, string field, object value)
        {
            // A field name that does not exist leaves GetField null, and the call throws.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
