/*
 * Controls ads for the game and persists across scenes as a single instance. At startup it builds
 * a table that maps placement names to a unit id and ad type for the running device. Platform
 * components such as AdsAdMob register with it and report loads, failures and results back.
 * IsReady finds a loaded platform that can serve a placement and stores it, and ShowAds then shows
 * through that stored platform. Outcomes go out through NotificationCenter, tagged with the last
 * zone id used. It also runs a real-time countdown that brings a reward ad object onto the board,
 * and it tracks the time since the last ad.
 */
#define USE_AD
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AdsManager : MonoBehaviour {

    public bool adEnabled {
        get {
            return false;
        }
    }

    #region singleton
    private static AdsManager _instance;
    /// <summary>
    /// Finds an existing AdsManager on first access, or creates one on a new GameObject, and marks
    /// it to survive scene loads.
    /// </summary>
    public static AdsManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<AdsManager>();
                if (_instance == null) {
                    var go = new GameObject("AdsManager");
                    _instance = go.AddComponent<AdsManager>();
                }
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// Platform names tried in order by IsReady and LoadAd. Each one must match a registered
    /// platform's Name and also a key of zoneIdDictByAdsPlatform.
    /// </summary>
    private string[] priority = new string[] { "admob" };
    /// <summary>
    /// Holds platforms whose last reported load succeeded; AdsLoadFail removes them.
    /// adsPlatformDict holds every registered platform, whether loaded or not.
    /// </summary>
    private Dictionary<string, IAdsPlatform> loadedAdsDict = new Dictionary<string, IAdsPlatform>();
    private Dictionary<string, IAdsPlatform> adsPlatformDict = new Dictionary<string, IAdsPlatform>();
    /// <summary>
    /// Set by IsReady and read by ShowAds, so a show happens only after an IsReady call has
    /// returned true.
    /// </summary>
    private IAdsPlatform readyAdsPlatform;
    /// <summary>
    /// Holds the last zone id passed to IsReady, LoadAd or ShowAds. Load and watch notifications
    /// carry this value, not the zone of the ad that fired, so notifications from startup loads
    /// carry null.
    /// </summary>
    private string currentZoneId;

    private Dictionary<string, int> adsWatchCountDict;

    public bool isOutOfFocusForAds;

    #region temp data
    /// <summary>
    /// Serialized, so a value set in the Inspector applies until StartRewardAdsAppearTimer resets
    /// it from Config.
    /// </summary>
    [SerializeField] private int adCountdownTimes = Config.REWARD_ADS_TIMES;
    #endregion

    /// <summary>
    /// The outer key is the platform name and the inner key is the placement name. Each value holds
    /// the unit id and the ad type, and AdsAdMob reads its own entry during Awake.
    /// </summary>
    public Dictionary<string, Dictionary<string, AdZoneIdType>> zoneIdDictByAdsPlatform = new Dictionary<string, Dictionary<string, AdZoneIdType>>();

    /// <summary>
    /// Awake,Destroy
    /// </summary>
    void Awake() {

        // The array includes this object, so a count above one means another AdsManager already
        // exists. In that case this whole GameObject is destroyed, including any platform
        // components on it, before placements are built.
        var otherAdsManager = FindObjectsOfType<AdsManager>();

        if (otherAdsManager.Length > 1) {
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        InitPlacement();
    }

    /// <summary>
    /// Clearing the static lets the next Instance access find or create a live replacement.
    /// </summary>
    void OnDestroy() {
        if (_instance != null && _instance == this) {
            _instance = null;
        }
    }


    /// <summary>
    /// Update
    /// </summary>
    void Update() {

    }

    public void Reset() {
        InitRewardAdObject();
    }

    /// <summary>
    /// Adds a single table under "admob", chosen by device: iOS first, then Amazon devices, and the
    /// Android table for anything else. Running this a second time would throw on the duplicate
    /// key.
    /// </summary>
    private void InitPlacement() {
        // android admob       
        var androidZoneDict = new Dictionary<string, AdZoneIdType>();
        androidZoneDict.Add("ItemRewardVideo", new AdZoneIdType("YOUR_ANDROID_REWARDED_AD_UNIT_ID", EAdsType.RewardedVideo));
        androidZoneDict.Add("TowerContinueVideo", new AdZoneIdType("YOUR_ANDROID_REWARDED_AD_UNIT_ID", EAdsType.RewardedVideo));
        androidZoneDict.Add("AutoAlignVideo", new AdZoneIdType("YOUR_ANDROID_REWARDED_AD_UNIT_ID", EAdsType.RewardedVideo));
        androidZoneDict.Add("RetryVideo", new AdZoneIdType("YOUR_ANDROID_RETRY_INTERSTITIAL_AD_UNIT_ID", EAdsType.Interstitial));
        androidZoneDict.Add("GameOverVideo", new AdZoneIdType("YOUR_ANDROID_GAMEOVER_INTERSTITIAL_AD_UNIT_ID", EAdsType.Interstitial));
        androidZoneDict.Add("PauseVideo", new AdZoneIdType("YOUR_ANDROID_PAUSE_INTERSTITIAL_AD_UNIT_ID", EAdsType.Interstitial));

        // amazon admob
        var AmazonDict = new Dictionary<string, AdZoneIdType>();
        AmazonDict.Add("ItemRewardVideo", new AdZoneIdType("YOUR_ANDROID_REWARDED_AD_UNIT_ID", EAdsType.RewardedVideo));
        AmazonDict.Add("TowerContinueVideo", new AdZoneIdType("YOUR_ANDROID_REWARDED_AD_UNIT_ID", EAdsType.RewardedVideo));
        AmazonDict.Add("AutoAlignVideo", new AdZoneIdType("YOUR_ANDROID_REWARDED_AD_UNIT_ID", EAdsType.RewardedVideo));
        AmazonDict.Add("RetryVideo", new AdZoneIdType("YOUR_ANDROID_RETRY_INTERSTITIAL_AD_UNIT_ID", EAdsType.Interstitial));
        AmazonDict.Add("GameOverVideo", new AdZoneIdType("YOUR_ANDROID_GAMEOVER_INTERSTITIAL_AD_UNIT_ID", EAdsType.Interstitial));
        AmazonDict.Add("PauseVideo", new AdZoneIdType("YOUR_ANDROID_PAUSE_INTERSTITIAL_AD_UNIT_ID", EAdsType.Interstitial));


        // ios admob
        var iosDict = new Dictionary<string, AdZoneIdType>();
        iosDict.Add("ItemRewardVideo", new AdZoneIdType("YOUR_IOS_REWARDED_AD_UNIT_ID", EAdsType.RewardedVideo));
        iosDict.Add("TowerContinueVideo", new AdZoneIdType("YOUR_IOS_REWARDED_AD_UNIT_ID", EAdsType.RewardedVideo));
        iosDict.Add("AutoAlignVideo", new AdZoneIdType("YOUR_IOS_REWARDED_AD_UNIT_ID", EAdsType.RewardedVideo));
        iosDict.Add("RetryVideo", new AdZoneIdType("YOUR_IOS_RETRY_INTERSTITIAL_AD_UNIT_ID", EAdsType.Interstitial));
        iosDict.Add("GameOverVideo", new AdZoneIdType("YOUR_IOS_GAMEOVER_INTERSTITIAL_AD_UNIT_ID", EAdsType.Interstitial));
        iosDict.Add("PauseVideo", new AdZoneIdType("YOUR_IOS_PAUSE_INTERSTITIAL_AD_UNIT_ID", EAdsType.Interstitial));

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            zoneIdDictByAdsPlatform.Add("admob", iosDict);
        } else if (Utility.IsAmazonDevice) {
            zoneIdDictByAdsPlatform.Add("admob", AmazonDict);
        } else {
            zoneIdDictByAdsPlatform.Add("admob", androidZoneDict);
        }

    }

    /// <summary>
    /// Example: IsReady("RetryVideo") on Android finds admob in loadedAdsDict, looks up its
    /// interstitial unit id and asks AdsAdMob whether that ad has loaded. If it has, the platform
    /// is stored for ShowAds. A null or unknown zone falls back to the zone-less IsReady. If no
    /// platform qualifies, readyAdsPlatform is cleared.
    /// </summary>
    public bool IsReady(string zoneId) {

        if (Config.IS_TEST_MODE)
            return true;

        for (int i = 0; i < priority.Length; i++) {
            string platformName = priority[i];
            Debug.Log("ads platform check = " + platformName);
            if (loadedAdsDict.ContainsKey(platformName)) {
                var platform = (loadedAdsDict[platformName]);
                if (zoneId != null && zoneIdDictByAdsPlatform.ContainsKey(platformName) &&
                    zoneIdDictByAdsPlatform[platformName].ContainsKey(zoneId)) {
                    currentZoneId = zoneId;
                    AdZoneIdType zoneIdType = zoneIdDictByAdsPlatform[platformName][zoneId];
                    if (platform.IsReady(zoneIdType.zoneId, zoneIdType.adType)) {
                        readyAdsPlatform = platform;
                        Debug.Log(string.Format("ready platform {0}", platform.Name));
                        return true;
                    } else {
                        Debug.Log(string.Format("not ready platform {0}", platform));
                    }
                } else {
                    if (platform.IsReady()) {
                        readyAdsPlatform = platform;
                        Debug.Log(string.Format("ready platform {0}", platform.Name));
                        return true;
                    } else {
                        Debug.Log(string.Format("not ready platform {0}", platform));
                    }
                }
            } else {
                Debug.LogWarning("not exist platform name : " + platformName);
            }
        }
        readyAdsPlatform = null;
        return false;
    }

    /// <summary>
    /// Searches registered platforms rather than loaded ones, so a platform whose last load failed
    /// can still reload. An unknown zone still overwrites currentZoneId but loads nothing.
    /// </summary>
    public void LoadAd(string zoneId) {
        Debug.Log("AdsManager.LoadAd :" + zoneId);
        for (int i = 0; i < priority.Length; i++) {
            string platformName = priority[i];
            Debug.Log("ads platform check = " + platformName);
            if (adsPlatformDict.ContainsKey(platformName)) {
                var platform = (adsPlatformDict[platformName]);
                currentZoneId = zoneId;
                if (zoneIdDictByAdsPlatform.ContainsKey(platformName) && zoneIdDictByAdsPlatform[platformName].ContainsKey(zoneId)) {
                    AdZoneIdType zoneIdType = zoneIdDictByAdsPlatform[platformName][zoneId];
                    platform.Load(zoneIdType.zoneId);
                }
            } else {
                Debug.LogWarning("not exist platform name : " + platformName);
            }
        }

    }

    /// <summary>
    /// A calling file that does not define USE_AD drops its calls to this method and to the other
    /// Conditional methods.
    /// </summary>
    [System.Diagnostics.Conditional("USE_AD")]
    public void ShowAds() {
        if (readyAdsPlatform != null) {
            readyAdsPlatform.Show();
        }
    }

    #region ADS
    /// <summary>
    /// In test mode no platform is used, and a Finished WatchFinished is posted at once. Otherwise
    /// the game is paused first. The placement name is mapped to its unit id, or passed on
    /// unchanged if unknown. With no stored platform, only a warning is logged.
    /// </summary>
    [System.Diagnostics.Conditional("USE_AD")]
    public void ShowAds(string zoneId) {

        if (Config.IS_TEST_MODE) {
            Dictionary<string, object> userInfo = new Dictionary<string, object>();
            userInfo.Add("result", EAdsResult.Finished);
            userInfo.Add("zoneId", zoneId);
            userInfo.Add("watchCountDict", adsWatchCountDict);
            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.AdsManager_Ads_WatchFinished, userInfo);
            return;
        }
        Debug.Log("AdsManager :: ShowAds : " + zoneId);
        if (readyAdsPlatform != null) {
            string platformName = readyAdsPlatform.Name;
            Debug.Log("AdsManager :: ShowAds : 1 " + platformName);
            SceneSingleton<GameSpeedManager>.Instance.Pause();

            if (zoneIdDictByAdsPlatform.ContainsKey(platformName)) {
                Debug.Log("AdsManager :: ShowAds : 2 " + platformName);
                var placements = zoneIdDictByAdsPlatform[platformName];
                if (placements.ContainsKey(zoneId)) {
                    Debug.Log("AdsManager :: ShowAds : 3 " + zoneId);
                    currentZoneId = zoneId;
                    readyAdsPlatform.Show(placements[zoneId].zoneId);
                } else {
                    Debug.Log("AdsManager :: ShowAds : 4 " + zoneId);
                    currentZoneId = zoneId;
                    readyAdsPlatform.Show(zoneId);
                }
            } else {
                Debug.Log("AdsManager :: ShowAds : 2 -1 " + platformName);
                currentZoneId = zoneId;
                readyAdsPlatform.Show(zoneId);
            }
        } else {
            Debug.LogWarning("AdPlatformNotReady");
        }
    }
    #endregion

    #region for reload
    /// <summary>
    /// The platform's Name is the key, so a later registration with the same name replaces the
    /// earlier one.
    /// </summary>
    [System.Diagnostics.Conditional("USE_AD")]
    public void AdsPlatformInitialized(IAdsPlatform platform) {
        adsPlatformDict[platform.Name] = platform;
    }
    #endregion

    /// <summary>
    /// A load of any single ad marks the whole platform loaded and announces Ready for
    /// currentZoneId.
    /// </summary>
    [System.Diagnostics.Conditional("USE_AD")]
    public void AdsLoadComplete(IAdsPlatform platform) {

        #region for reload
        if (platform == null)
            return;
        loadedAdsDict[platform.Name] = platform;

        if (SceneSingleton<NotificationCenter>.Instance != null) {
            Dictionary<string, object> msg = new Dictionary<string, object>();
            msg.Add("state", EAdsReadyState.Ready);
            msg.Add("zoneId", currentZoneId);
            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.AdsManager_Ads_RequestFinished, msg, 0.1f);
        }
        #endregion
    }

    /// <summary>
    /// A failed load of any single ad removes the whole platform from the loaded set and announces
    /// NotReady for currentZoneId.
    /// </summary>
    [System.Diagnostics.Conditional("USE_AD")]
    public void AdsLoadFail(IAdsPlatform platform) {

        #region for reload
        if (loadedAdsDict.ContainsKey(platform.Name)) {
            loadedAdsDict.Remove(platform.Name);
        }
        #region to event with ad loading complete.
        Dictionary<string, object> msg = new Dictionary<string, object>();
        msg.Add("state", EAdsReadyState.NotReady);
        msg.Add("zoneId", currentZoneId);
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.AdsManager_Ads_RequestFinished, msg, 0.1f);
        #endregion
        #endregion
    }

    /// <summary>
    /// The switch only logs. Every result is posted as WatchFinished, with currentZoneId and the
    /// watch-count dictionary as it stands.
    /// </summary>
    [System.Diagnostics.Conditional("USE_AD")]
    public void AdsCallbackhandler(EAdsResult result) {
        switch (result) {
            case EAdsResult.Finished:
                Debug.Log("AdsManager :: Ad Finished. Rewarding player...");

                break;
            case EAdsResult.Skipped:
                Debug.Log("AdsManager :: Ad skipped. Son, I am dissapointed in you");
                break;
            case EAdsResult.Failed:
                Debug.Log("AdsManager :: I swear this has never happened to me before");
                break;
        }


        Dictionary<string, object> userInfo = new Dictionary<string, object>();
        userInfo.Add("result", result);
        userInfo.Add("zoneId", currentZoneId);
        userInfo.Add("watchCountDict", adsWatchCountDict);

        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.AdsManager_Ads_WatchFinished, userInfo);

    }

    #region for reword ad

    void InitLastAdsShowData() {
        lastAdsShowTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
    }

    /// <summary>
    /// Hides the reward object first, then restarts its countdown from the full Config value.
    /// </summary>
    public void InitRewardAdObject() {
        HideRewardAdsObject();
        StartRewardAdsAppearTimer();
    }

    public void StartRewardAdsAppearTimer() {
        adCountdownTimes = Config.REWARD_ADS_TIMES;
        string routineRewardAd = "RewardAdsAppearTimer";
        // StopCoroutine with a name only stops coroutines started with that same name string. Both
        // calls therefore use the string form, so only one timer runs.
        StopCoroutine(routineRewardAd);
        StartCoroutine(routineRewardAd);
    }

    /// <summary>
    /// Waits frame by frame until a GameManager exists and the first move is done. After that it
    /// counts down once per real-time second, unaffected by Time.timeScale. For example, with
    /// REWARD_ADS_TIMES of 30 the object appears about 30 seconds after the first move. Once the
    /// count passes zero, it keeps dropping each second while tutorial mode is on or adEnabled is
    /// false. If the ending cinema is active, the coroutine ends without showing the object.
    /// </summary>
    IEnumerator RewardAdsAppearTimer() {

        while (true) {

            if (SceneSingleton<GameManager>.Instance == null || !SceneSingleton<GameManager>.Instance.finishedFirstMove) {
                yield return null;
                continue;
            }

            yield return new WaitForSecondsRealtime(1.0f);
            if (SceneSingleton<GameManager>.Instance != null) {
                Debug.Log("RewardAdsAppearTimer => " + adCountdownTimes);

                adCountdownTimes--;
                if (adCountdownTimes <= 0) {
                    if (!SceneSingleton<TutorialManager>.Instance.tutorialMode && AdsManager.Instance.adEnabled) {
                        if (SceneSingleton<GameManager>.Instance.endingCinema != null &&
                            SceneSingleton<GameManager>.Instance.endingCinema.gameObject.activeSelf) {
                            yield break;
                        }
                        adCountdownTimes = 0;
                        Debug.Log("it's time to apprear REWARDED VIDEO");
                        ShowRewardAdsObject();
                        adCountdownTimes = Config.REWARD_ADS_TIMES;
                        yield break;
                    }
                }
            }
        }
    }
    public void ShowRewardAdsObject() {

        SceneSingleton<EventTrackingManager>.Instance.EventRewardAdItemReward("plane on");

        if (SceneSingleton<TileManager>.Instance.rewardAdsObject_IceCreamTruck != null) {
            var animator = SceneSingleton<TileManager>.Instance.rewardAdsObject_IceCreamTruck.GetComponent<Animator>();
            if (animator != null) {
                animator.Play("Appear");
            }

        }
    }

    /// <summary>
    /// Sets the object's animation back to Idle and also restarts the normal game background music.
    /// </summary>
    public void HideRewardAdsObject() {
        Debug.Log("HideRewardAdsObject - 0");
        if (SceneSingleton<TileManager>.Instance.rewardAdsObject_IceCreamTruck != null) {
            var animator = SceneSingleton<TileManager>.Instance.rewardAdsObject_IceCreamTruck.GetComponent<Animator>();
            if (animator != null) {
                animator.Play("Idle");
            }
        }

        BgmSoundManager.Instance.StopAndUnloadBGM();
        BgmSoundManager.Instance.PlayBGMWithType(BgmSoundManager.EBgm.NormalGame);
    }

    /// <summary>
    /// Until UpdateLastAdsShowTime runs, this holds a value far in the past, so the first
    /// IsExceedMinAdTime check passes.
    /// </summary>
    DateTime lastAdsShowTime;



    /// <summary>
    /// Compares local wall-clock seconds since the last show against Config.MIN_ADS_SHOW_TIMES. For
    /// example, with a minimum of 60, a show 45 seconds ago gives false and one 60 or more seconds
    /// ago gives true.
    /// </summary>
    public bool IsExceedMinAdTime() {
        var duration = DateTime.Now.Subtract(lastAdsShowTime);
        Debug.Log("AdManager::IsExceedMinAdTime duration->" + duration.TotalSeconds);
        if (duration.TotalSeconds >= Config.MIN_ADS_SHOW_TIMES) {
            return true;
        }
        return false;
    }

    public void UpdateLastAdsShowTime() {
        lastAdsShowTime = DateTime.Now;
    }
    #endregion
}
