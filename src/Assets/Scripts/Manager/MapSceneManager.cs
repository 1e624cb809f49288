/*
 * Runs the stage-select map scene. It fits the scroll panel to the screen, marks each mode button
 * locked or unlocked, and picks where the view starts. It snaps the scroll to button-height steps
 * after each drag and hands the chosen mode to the loading scene. Awake sizes the panel and hooks
 * the drag events before Start runs InitData. Start then scrolls to the tutorial stage, the first
 * unlock-waiting mode, or the last stage saved by StartGame, in that order of preference.
 * Scrolling to a button moves the view by the negative of the button's local position, then a
 * one-second coroutine keeps clamping the view to its bounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public class MapSceneManager : SceneSingleton<MapSceneManager>
{
    /// <summary>
    /// StartGame saves the chosen mode's enum name under this key, and Start reads it back to
    /// restore the scroll position.
    /// </summary>
    private const string LAST_PLAYED_STAGE_FILE = "last_played_stage_file";

    /// <summary>
    /// Buttons are matched to modes by gameMode. List order matters in InitData, because the first
    /// Config.DEFAULT_UNLOCK_MODE_COUNT entries are unlocked without checking user data.
    /// </summary>
    public List<MapModeButton> mapModeButtonList;
    public GameObject cloudPrefabSample;
    public GameObject cloudeGenPositionObject;
    public GameObject mapPanel;
    public GameObject newTowerEffectPrefab;

    public MapSceneTutorialUI mapTutorialUI;

    public UIPanel scrollviewPanel;
    private UIScrollView scrollView;

    // Set this to your button's height in pixels
    public int mapModeButtonHeight;

    // This forcibly starts your snap at any y scroll within the button's height in pixels from the top of the buttons.
    public float scrollViewBottomOffMargin;

    /// <summary>
    /// Awake keeps the panel's width and derives its height from the screen aspect so the clip area
    /// has the screen's shape. For example, width 720 on a 1080x1920 screen gives 720 * 1920 / 1080
    /// = 1280. It then hooks the drag and stop events that drive snapping.
    /// </summary>
    void Awake()
    {
        float width = scrollviewPanel.width;
        float realHeight = width * Screen.height / Screen.width;
        scrollviewPanel.SetScreenRect(0, 0, (int)width, (int)realHeight);
        scrollView = scrollviewPanel.GetComponent<UIScrollView>();
        scrollView.onDragStarted += OnDragStarted;
        scrollView.onStoppedMoving += OnStoppedMoving;

        foreach (MapModeButton mapModeButton in mapModeButtonList)
        {
            mapModeButton.scrollPanel = scrollviewPanel;
        }
    }

    // Use this for initialization
    void Start()
    {
        InitData();

        // The current mode is reset to Invaild while the map is shown. StartGame and
        // OnBlitzModeClicked set it again before a stage loads.
        Singleton<GameModeManager>.Instance.CurrentGameMode = EGameMode.Invaild;

        StopCoroutine(nameof(StartCloudCoroutine));

        // Tutorial mode always starts at Stage_00 and takes priority over both the unlock-waiting
        // mode and the last played stage.
        if (SceneSingleton<MapSceneTutorialManager>.Instance.tutorialMode == true)
        {
            ScrollToStage(EGameMode.Stage_00);
            SceneSingleton<MapSceneTutorialManager>.Instance.StartTutorial();
        }
        else
        {
            // Moves to the mode button recently played or to be unlocked.
            EGameMode unlockWatingGameMode = CheckUnlockWatingMode();
            // CheckUnlockWatingMode has already requested the unlock popup by this point. A
            // non-Invaild result means a button matched, and the view moves to that button.
            if (unlockWatingGameMode != EGameMode.Invaild)
            {
                for (int i = 0; i < mapModeButtonList.Count; i++)
                {
                    MapModeButton mapModeButton = mapModeButtonList[i];
                    if (unlockWatingGameMode == mapModeButton.gameMode)
                    {
                        // Moving by the reversed local position shifts the content by the button's
                        // offset. For example, a button at (0, 1200) moves the view by (0, -1200).
                        scrollView.MoveRelative(mapModeButton.transform.localPosition * -1f);
                        // The jump can leave the content outside its bounds, so the coroutine
                        // pulls it back in over the following second.
                        StartCoroutine(UpdateScrollBoundary());
                        break;
                    }
                }
            }
            else if (Utility.isValueStored(LAST_PLAYED_STAGE_FILE))
            {
                // The stored string is compared with each button's gameMode.ToString(). If no
                // button has that name, the view stays where it is.
                string lastPlayedStage = Utility.loadValue<string>(LAST_PLAYED_STAGE_FILE);

                for (int i = 0; i < mapModeButtonList.Count; i++)
                {
                    MapModeButton mapModeButton = mapModeButtonList[i];
                    if (lastPlayedStage.Equals(mapModeButton.gameMode.ToString()))
                    {
                        scrollView.MoveRelative(mapModeButton.transform.localPosition * -1f);
                        StartCoroutine(UpdateScrollBoundary());
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Calls RestrictWithinBounds(true) every frame, starting at once, while elapsed scaled time is
    /// at most one second. At 60 fps that is about 61 calls. It does nothing if the scroll view's
    /// object is inactive.
    /// </summary>
    IEnumerator UpdateScrollBoundary()
    {
        if (scrollView.gameObject.activeSelf)
        {
            float duration = 1f;
            float time = 0f;

            while (duration >= time)
            {
                scrollView.RestrictWithinBounds(true);
                time += Time.deltaTime;
                yield return null;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Starts the map music and sets each button's lock state. For every unlocked button whose mode
    /// reports a max tower, it attaches the new-tower effect and then calls ResetIsMakeMaxTower.
    /// </summary>
    private void InitData()
    {
        BgmSoundManager.Instance.PlayBGMWithType(BgmSoundManager.EBgm.Map);

        for (int i = 0; i < mapModeButtonList.Count; i++)
        {
            MapModeButton mapModeButton = mapModeButtonList[i];
            // A button is unlocked in test mode or by index. With a default count of 2, for
            // example, indexes 0 and 1 are unlocked and only later buttons ask
            // UserDataTrackingManager.
            if (Config.IS_TEST_MODE == true || i < Config.DEFAULT_UNLOCK_MODE_COUNT)
            {
                mapModeButton.SetUnlockStage(true);
                if (ScoreManager.GetIsMakeMaxTower(mapModeButton.gameMode) == true)
                {
                    MakeNewTowerEffect(mapModeButton);
                    ScoreManager.ResetIsMakeMaxTower();
                }
            }
            else if (SceneSingleton<UserDataTrackingManager>.Instance.IsUnlockMode(mapModeButton.gameMode) == true)
            {
                mapModeButton.SetUnlockStage(true);

                if (ScoreManager.GetIsMakeMaxTower(mapModeButton.gameMode) == true)
                {
                    MakeNewTowerEffect(mapModeButton);
                    ScoreManager.ResetIsMakeMaxTower();
                }
            }
            else
            {
                mapModeButton.SetUnlockStage(false);
            }
        }
    }

    /// <summary>
    /// Looks only at the first entry of the waiting list. If a button's mode name equals that
    /// entry, it requests the unlock popup and returns that mode. A null or empty list, or an entry
    /// with no matching button, returns Invaild with no popup.
    /// </summary>
    private EGameMode CheckUnlockWatingMode()
    {
        List<string> unlockWatingModeList = SceneSingleton<UserDataTrackingManager>.Instance.GetUnlockWaitingModeList();
        if (unlockWatingModeList != null && unlockWatingModeList.Count > 0)
        {
            string unlockWatingMode = unlockWatingModeList[0];
            for (int i = 0; i < mapModeButtonList.Count; i++)
            {
                MapModeButton mapModeButton = mapModeButtonList[i];
                if (unlockWatingMode.Equals(mapModeButton.gameMode.ToString()))
                {
                    ShowStageUnlockPopup(mapModeButton.gameMode);
                    return mapModeButton.gameMode;
                }
            }
        }

        return EGameMode.Invaild;
    }

    /// <summary>
    /// Plays the unlock animation on the first button with this mode and records the unlock in user
    /// data. If no button matches, nothing happens.
    /// </summary>
    public void UnlockMode(EGameMode gameMode)
    {
        for (int i = 0; i < mapModeButtonList.Count; i++)
        {
            MapModeButton mapModeButton = mapModeButtonList[i];
            if (mapModeButton.gameMode == gameMode)
            {
                mapModeButton.StartUnlockAnimation();
                SceneSingleton<UserDataTrackingManager>.Instance.UnlockMode(gameMode);
                break;
            }
        }
    }

    /// <summary>
    /// Passes the mode under the key "gameMode" with the Create_Stage_Unlock_Popup message.
    /// </summary>
    public void ShowStageUnlockPopup(EGameMode unlockGameMode)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("gameMode", unlockGameMode);

        SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_Stage_Unlock_Popup, param);
    }

    /// <summary>
    /// Only the end of Stage_02's unlock shows extra text, and only when a tutorial UI is assigned.
    /// That text is two localized lines.
    /// </summary>
    public void OnUnlockAnimationEnded(EGameMode gameMode)
    {
        if (mapTutorialUI != null && gameMode == EGameMode.Stage_02)
        {
            string desc1 = Localization.Get("unlock_stage_02_desc_1");
            string desc2 = Localization.Get("unlock_stage_02_desc_2");

            List<string> descList = new List<string>();
            descList.Add(desc1);
            descList.Add(desc2);
            mapTutorialUI.SetTutorialDescription(descList);
        }
    }

    private void LoadSceneAsync()
    {
        StartCoroutine(LoadSceneAsyncCoroutine());
    }

    /// <summary>
    /// Always loads the "Loading" scene. Both callers set LoadingSceneManager.nextSceneName before
    /// starting it.
    /// </summary>
    IEnumerator LoadSceneAsyncCoroutine()
    {
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync("Loading");
        yield return asyncOperation;
    }

    /// <summary>
    /// Turns every UIDragScrollView under the scroll view on or off, which decides whether dragging
    /// those children can move the map.
    /// </summary>
    public void ActiveScrollView(bool active)
    {
        UIDragScrollView[] uiDragScrollViewArray = scrollView.GetComponentsInChildren<UIDragScrollView>();
        if (uiDragScrollViewArray.Length > 0)
        {
            for (int i = 0; i < uiDragScrollViewArray.Length; i++)
            {
                uiDragScrollViewArray[i].enabled = active;
            }
        }
    }

    /// <summary>
    /// Steps run in this order: save the mode name for the next Start, set the current mode, send
    /// the select and start events, resolve the next scene name, and load.
    /// </summary>
    public void StartGame(EGameMode gameMode)
    {
        Utility.saveValue<string>(LAST_PLAYED_STAGE_FILE, gameMode.ToString());

        Singleton<GameModeManager>.Instance.CurrentGameMode = gameMode;
        SceneSingleton<EventTrackingManager>.Instance.EventStage("select", gameMode);
        SceneSingleton<EventTrackingManager>.Instance.EventStartStage(gameMode);

        LoadingSceneManager.nextSceneName = LoadingSceneManager.GetNextSceneName(gameMode);
        LoadSceneAsync();
    }

    /// <summary>
    /// Takes an instance of the effect prefab from the pool, parents it to the button's max-tower
    /// plate at local zero, and activates it.
    /// </summary>
    public void MakeNewTowerEffect(MapModeButton mapModeButton)
    {
        GameObject newTowerEffect = GameObjectPool.Instantiate(newTowerEffectPrefab.gameObject);
        newTowerEffect.transform.parent = mapModeButton.maxTowerPlate.transform;
        newTowerEffect.transform.localPosition = Vector3.zero;
        newTowerEffect.SetActive(true);
    }

    public void ScrollToStage(EGameMode targetMode)
    {
        for (int i = 0; i < mapModeButtonList.Count; i++)
        {
            MapModeButton mapModeButton = mapModeButtonList[i];
            if (mapModeButton.gameMode == targetMode)
            {
                scrollView.MoveRelative(mapModeButton.transform.localPosition * -1f);
                StartCoroutine(UpdateScrollBoundary());
                break;
            }
        }
    }

    public void OnOptionButtonClicked()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
        SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_Map_Option_Popup);
    }

    public void OnStoreButtonClicked()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
        SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_Store_Popup);
    }

    public void OnBackKeyClicked()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
        SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_Quit_Popup);
    }

    /// <summary>
    /// Unlike StartGame, Blitz neither saves the last played stage nor sends the tracking events.
    /// </summary>
    public void OnBlitzModeClicked()
    {
        Singleton<GameModeManager>.Instance.CurrentGameMode = EGameMode.Blitz;
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
        LoadingSceneManager.nextSceneName = LoadingSceneManager.GetNextSceneName(Singleton<GameModeManager>.Instance.CurrentGameMode);
        LoadSceneAsync();
    }

    #region Cloud

    /// <summary>
    /// Starts one cloud, then waits 10 to 15 real-time seconds and ends. It does not repeat on its
    /// own.
    /// </summary>
    IEnumerator StartCloudCoroutine()
    {
        StartCoroutine(CreateRandomCloudCoroutine());

        float randomRangeTime = Random.Range(10f, 15f);
        yield return new WaitForSecondsRealtime(randomRangeTime);
    }

    /// <summary>
    /// Spawns a pooled cloud at the spawn object's x, with a random integer y from -500 up to 499.
    /// The cloud moves to the mirrored x over 60 to 70 real-time seconds, ignoring time scale, and
    /// then goes back to the pool. For example, a spawn at x 800 ends at -800. Without a
    /// TransformBehaviour, the cloud is returned at once.
    /// </summary>
    IEnumerator CreateRandomCloudCoroutine()
    {
        GameObject cloudGameObject = GameObjectPool.Instantiate(cloudPrefabSample);
        if (cloudGameObject != null)
        {
            cloudGameObject.transform.parent = scrollviewPanel.transform;
            cloudGameObject.transform.localScale = Vector3.one;

            int randomPosY = Random.Range(-500, 500);
            Vector3 localPosition = cloudeGenPositionObject.transform.localPosition;
            localPosition.y = randomPosY;
            Vector3 endLocalPosotion = localPosition;
            endLocalPosotion.x = endLocalPosotion.x * -1;

            cloudGameObject.transform.localPosition = localPosition;
            cloudGameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);

            TransformBehaviour transformBehaviour = TransformBehaviour.GetTransformBehaviour(cloudGameObject);
            if (transformBehaviour)
            {
                transformBehaviour.ignoreTimeScale = true;
                float randomRageTime = Random.Range(60f, 70f);
                transformBehaviour.PlayAnimation<Vector3>(transformBehaviour.moveLocalFunc,
                    new TransformData<Vector3>(localPosition, endLocalPosotion, randomRageTime));

                yield return new WaitForSecondsRealtime(randomRageTime);
            }

            GameObjectPool.Destroy(cloudGameObject);
        }
    }

    #endregion

    #region Scroll View Ragular

    /// <summary>
    /// A new drag cancels any snap in progress so the snap does not fight the finger. Stopping by
    /// name works because OnStoppedMoving starts the snap with the string overload.
    /// </summary>
    public void OnDragStarted() 
    {
        StopCoroutine(nameof(ScrollTargetOffsetCoroutine));
    }

    // If you manipulate the momentum of the drag view, for instance, forcibly resetting it to 0 at this point, it will smooth to a dead stop, forcibly cease any motion whatsoever. If you don't touch it, it will just lazily peter away. If you manipulate the momentum of the scroll view here, there are a few variables that need to be considered. First, there's the amount that the snap has to move, if any, and then there's the severity of the initial momentum of the scroll view. Obviously, if your scroll view has been thrown to the bottom instantly, you have to apply a greater initial velocity to make it snap back down to where it needs to be than if it just barely slid there. You can't calculate the acceleration curve of the drag view directly because the momentum is calculated by the scroll view every frame. You just have to snapshot the transform position in the OnStoppedMoving delegate and then apply your movement over some arbitrary period of time.
    public void OnStoppedMoving()
    {
        // Rounds the clip offset to the nearest button step, shifted by the margin. For example,
        // with height 200, margin 50 and clipOffset.y 430: (430 + 50) / 200 = 2.4, which rounds to
        // 2, giving an offset of 2 * 200 - 50 = 350.
        Vector2 localPos = scrollviewPanel.clipOffset;
        float snapTargetFloat = (localPos.y + scrollViewBottomOffMargin) / (mapModeButtonHeight);

        float roundedSnap = Mathf.Round(snapTargetFloat);

        float offset = (roundedSnap * mapModeButtonHeight) - scrollViewBottomOffMargin;

        // The delegate is used only for its method name. The string overloads let the offset pass
        // as the single object argument and let OnDragStarted stop the snap by name.
        System.Func<object, IEnumerator> scrollTargetOffsetFunc = new System.Func<object, IEnumerator>(ScrollTargetOffsetCoroutine);
        StopCoroutine(scrollTargetOffsetFunc.Method.Name);
        StartCoroutine(scrollTargetOffsetFunc.Method.Name, offset);
    }

    /// <summary>
    /// The argument must be a boxed float. Each frame the coroutine computes the eased total
    /// displacement for the elapsed fraction of 0.2 seconds. It moves only by the difference from
    /// what has already been applied, so the applied steps add up to the curve's value.
    /// </summary>
    IEnumerator ScrollTargetOffsetCoroutine(object obj)
    {
        float endPos = (float)obj;
        float scrollPos = scrollviewPanel.clipOffset.y;

        float moveValue = endPos - scrollPos;
        float duration = 0.2f;
        float elapsed = 0f;
        float scrollMoveRelative = 0f;
        float deltaOffset = 0f;
        while (elapsed < duration)
        {
            float currentMovePos = Mathf.Lerp(0, moveValue,
                TransformData.easeOutCurve.Evaluate(elapsed / duration));

            deltaOffset = currentMovePos - scrollMoveRelative;

            // MoveRelative shifts clipOffset opposite to the move, so negating the delta raises
            // clipOffset.y toward endPos.
            scrollView.MoveRelative(new Vector3(0, deltaOffset * -1, 0));

            elapsed += Time.deltaTime;
            scrollMoveRelative += deltaOffset;
            yield return null;
        }

        yield return null;
    }
    #endregion
}
