/*
 * Connects the Google Mobile Ads SDK to AdsManager. In Awake it finds the manager on its own
 * GameObject and registers with it. It then initializes the SDK and builds one interstitial object
 * for each interstitial unit id in the manager's zone table, loading those and the shared rewarded
 * video. All lookups here use unit ids, which AdsManager maps from placement names before it calls
 * in. SDK events come back through the Handle methods, which report loads, failures, rewards and
 * closes to the manager and reload each closed ad. The #define lets this file's calls to the
 * manager's Conditional("USE_AD") methods compile.
 */
#define USE_AD
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;

public class AdsAdMob : MonoBehaviour, IAdsPlatform {

    private AdsManager manager;
    private RewardBasedVideoAd rewardBasedVideoAd;
    /// <summary>
    /// Keyed by ad unit id. Each value is the InterstitialAd currently in use for that unit, and it
    /// is replaced after every close.
    /// </summary>
    private Dictionary<string, InterstitialAd> interstitialAdDict;
    public string Name { get { return "admob"; } }
    private string appId = "YOUR_ADMOB_APP_ID";

    public AdsManager AdsManager {
        set { manager = value; }
    }

    /// <summary>
    /// Copies the values of the manager's admob entry into an array, one (unit id, type) pair per
    /// placement name. If the entry is missing, for example because AdsManager.Awake has not filled
    /// the table yet, the array is empty and nothing is loaded.
    /// </summary>
    AdZoneIdType[] GetZoneIdTypes() {
        if (!manager.zoneIdDictByAdsPlatform.ContainsKey(Name)) {
            Debug.LogWarning("adcolony zoneid not exist!!");
            return new AdZoneIdType[0];
        }
        var zoneIds = manager.zoneIdDictByAdsPlatform[Name];
        var list = new AdZoneIdType[zoneIds.Count];
        var enumerator = zoneIds.Values.GetEnumerator();
        int i = 0;
        while (enumerator.MoveNext()) {
            list[i] = enumerator.Current;
            i++;
        }
        return list;
    }
    void Awake() {
        // AdsManager must be on the same GameObject. Registering puts this platform into the
        // manager's adsPlatformDict, which LoadAd searches, before any ad has loaded.
        AdsManager = GetComponent<AdsManager>();
        manager.AdsPlatformInitialized(this);
        MobileAds.Initialize(appId);
        AdZoneIdType[] adIds = GetZoneIdTypes();

        rewardBasedVideoAd = RewardBasedVideoAd.Instance;
        interstitialAdDict = new Dictionary<string, InterstitialAd>();

        // RewardBasedVideoAd is a singleton, so handlers should only be registered once.
        this.rewardBasedVideoAd.OnAdLoaded += this.HandleOnAdLoaded;
        this.rewardBasedVideoAd.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
        this.rewardBasedVideoAd.OnAdOpening += this.HandleOnAdOpening;
        this.rewardBasedVideoAd.OnAdStarted += this.HandleOnAdStarted;
        this.rewardBasedVideoAd.OnAdRewarded += this.HandleOnAdRewarded;
        this.rewardBasedVideoAd.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;
        this.rewardBasedVideoAd.OnAdClosed += this.HandleOnAdClosed;

        bool isAddedRewarded = false;
        string rewardAdId = string.Empty;
        // Each interstitial pair gets its own ad object and an immediate load, and Add throws if
        // two interstitial pairs share a unit id. Rewarded pairs only record their unit id, so
        // when there are several rewarded placements only the last one seen is loaded, once, after
        // the loop.
        for (int i = 0; i < adIds.Length; i++) {
            var adId = adIds[i];
            if (adId.adType == EAdsType.Interstitial) {
                InterstitialAd ad = new InterstitialAd(adId.zoneId);
                ad.OnAdLoaded += this.HandleOnAdLoaded;
                ad.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
                ad.OnAdOpening += this.HandleOnAdOpening;
                ad.OnAdClosed += this.HandleOnAdClosed;
                ad.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;
                interstitialAdDict.Add(adId.zoneId, ad);
                LoadInterstitialAd(adId.zoneId);
            } else if (adId.adType == EAdsType.RewardedVideo) {
                isAddedRewarded = true;
                rewardAdId = adId.zoneId;
            }
        }
        if (isAddedRewarded) {
            LoadVideoAd(rewardAdId);
        }
    }

    private void LoadVideoAd(string placementId) {
        AdRequest request = new AdRequest.Builder().Build();
        this.rewardBasedVideoAd.LoadAd(request, placementId);
    }

    private void LoadInterstitialAd(string placementId) {
        AdRequest request = new AdRequest.Builder().Build();
        if (interstitialAdDict.ContainsKey(placementId)) {
            var interstitialAd = interstitialAdDict[placementId];
            interstitialAd.LoadAd(request);
        }
    }

    /// <summary>
    /// AdMob needs a unit id, so this overload always reports not ready. AdsManager.IsReady falls
    /// back to it when a placement name is unknown.
    /// </summary>
    public bool IsReady() {
        Debug.LogWarning("AdMob not support this method [IsReady()]. you must use zoneId!!");
        return false;
    }
    /// <summary>
    /// Interstitial readiness is checked per unit id. Rewarded readiness ignores placementId and
    /// reflects the one shared rewarded object. Any other type returns false.
    /// </summary>
    public bool IsReady(string placementId, EAdsType adType) {
        Debug.Log("AdsAbmob Ad IsReady()");
        if (adType == EAdsType.Interstitial) {
            if (interstitialAdDict.ContainsKey(placementId)) {
                var ad = interstitialAdDict[placementId];
                if (ad != null) {
                    Debug.Log("AdsAbmob Ad IsReady return " + ad.IsLoaded());
                    return ad.IsLoaded();
                }
            }
            return false;
        } else if (adType == EAdsType.RewardedVideo) {
            if (rewardBasedVideoAd.IsLoaded()) {
                return true;
            }
        }
        return false;
    }

    public void Show() {
        Debug.LogWarning("AdMob not support this method [Show()]. you must use zoneId!!");
    }

    /// <summary>
    /// Any string that is not an interstitial unit id shows the shared rewarded video.
    /// </summary>
    public void Show(string placement) {
        Debug.Log("AdsAbmob Show() :" + placement);
        if (interstitialAdDict.ContainsKey(placement)) {
            var ad = interstitialAdDict[placement];
            if (ad != null) {
                Debug.Log("AdsAbmob interstitialAd - Show() :" + placement);
                ad.Show();
            }
        } else {
            Debug.Log(string.Format("AdsAbmob rewardBasedVideoAd - Show({0}::Mediation{1}", placement, rewardBasedVideoAd.MediationAdapterClassName()));
            rewardBasedVideoAd.Show();
        }
    }

    /// <summary>
    /// Uses the same split as Show: a known interstitial unit id reloads that object, and any other
    /// id becomes a rewarded load request.
    /// </summary>
    public void Load(string placementId) {
        if (interstitialAdDict.ContainsKey(placementId)) {
            LoadInterstitialAd(placementId);
        } else {
            LoadVideoAd(placementId);
        }
    }

    /// <summary>
    /// Any sender that is not the rewarded object is cast to InterstitialAd. In both cases the
    /// whole platform is marked loaded, so one loaded interstitial is enough for AdsManager.IsReady
    /// to consult this platform for every placement.
    /// </summary>
    public void HandleOnAdLoaded(object sender, EventArgs args) {
        if (sender is RewardBasedVideoAd) {
            var ad = (RewardBasedVideoAd)sender;
            Debug.Log("RewardVideo ad loaded.:" + ad.adUnitId);
        } else {
            var ad = (InterstitialAd)sender;
            Debug.Log("InterstitialAd ad loaded." + ad.adUnitId);
        }
        manager.AdsLoadComplete(this);
    }

    /// <summary>
    /// Fires for both interstitial and rewarded ads. The manager then drops the whole platform from
    /// its loaded set, and AdsManager.IsReady skips it for every placement until some ad loads
    /// again.
    /// </summary>
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
        Debug.Log("RewardVideo Failed to load: " + args.Message);
        manager.AdsLoadFail(this);
    }

    public void HandleOnAdOpening(object sender, EventArgs args) {
        Debug.Log("RewardVideo ad opening.");
        manager.isOutOfFocusForAds = true;
    }

    public void HandleOnAdStarted(object sender, EventArgs args) {
        Debug.Log("RewardVideo ad started playing.");
        manager.isOutOfFocusForAds = true;
    }

    public void HandleOnAdRewarded(object sender, Reward args) {
        string type = args.Type;
        double amount = args.Amount;
        Debug.Log("User rewarded with: " + amount.ToString() + " " + type);
        manager.AdsCallbackhandler(EAdsResult.Finished);
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args) {
        Debug.Log("RewardVideo ad LeavingApplication.");
        manager.isOutOfFocusForAds = true;
    }
    /// <summary>
    /// A rewarded close reloads the same unit id. An interstitial close destroys the used object
    /// and puts a new one in its place, with the same unit id and handlers. Remove has to come
    /// before Add because Add throws on an existing key. Both cases post Skipped, so a rewarded
    /// view that earned a reward posts Finished first and then Skipped when it closes.
    /// </summary>
    public void HandleOnAdClosed(object sender, EventArgs args) {
        if (sender is RewardBasedVideoAd) {
            Debug.Log("RewardVideo ad did closed.");
            var ad = (RewardBasedVideoAd)sender;
            LoadVideoAd(ad.adUnitId);
        } else {
            Debug.Log("############# Interstitial ad did closed.");
            var ad = (InterstitialAd)sender;
            var zoneId = ad.adUnitId;
            Debug.Log("Interstitial ad zoneid is " + zoneId);
            interstitialAdDict.Remove(zoneId);
            ad.Destroy();
            InterstitialAd interAd = new InterstitialAd(zoneId);
            interAd.OnAdLoaded += this.HandleOnAdLoaded;
            interAd.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
            interAd.OnAdOpening += this.HandleOnAdOpening;
            interAd.OnAdClosed += this.HandleOnAdClosed;
            interAd.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;
            interstitialAdDict.Add(zoneId, interAd);
            LoadInterstitialAd(zoneId);
        }
        manager.AdsCallbackhandler(EAdsResult.Skipped);
    }
}
