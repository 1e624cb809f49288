// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): no network, no real ads. A load answers on a following
// frame; Show plays the ad's events in order on a following frame (opening, started, rewarded, closed for the rewarded video).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

#pragma warning disable CS0067 // OnAdLeavingApplication: nothing here leaves the app

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// The app id is ignored and nothing is set up, whereas the real SDK initializes itself
        /// with it.
        /// </summary>
        public static void Initialize(string appId) { Debug.Log("[ads] initialized"); }
    }

    public class AdRequest
    {
        private AdRequest() { }

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
        public event EventHandler<EventArgs> OnAdClosed;

        private RewardBasedVideoAd() { }

        /// <summary>The plug-in's one rewarded video, for the life of the app: a new run (a fresh engine) gets a fresh one.</summary>
        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (AdsFrameDriver.Ensure() || instance == null) instance = new RewardBasedVideoAd();
                return instance;
            }
        }

        public string adUnitId { get; private set; }

        /// <summary>
        /// The request is ignored, and any non-empty ad unit id loads on a following frame; the
        /// real SDK fetches an ad over the network and can fail for other reasons.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            Debug.Log("[ads] loading rewarded video " + adUnitId);
            AdsFrameDriver.NextFrame(() =>
            {
                if (string.IsNullOrEmpty(adUnitId))
                {
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "Invalid request: no ad unit id" });
                    return;
                }
                loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded)
            {
                Debug.Log("[ads] rewarded video not loaded");
                return;
            }
            loaded = false;
            Debug.Log("[ads] showing rewarded video " + adUnitId);
            AdsFrameDriver.NextFrame(() =>
            {
                if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
                if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
                // A fixed reward of type "reward" and amount 1 is given, whereas the real SDK
                // reports the reward set for the ad unit.
                if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
                if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// A fixed name here; the real SDK reports the adapter class of the network that served the
        /// ad.
        /// </summary>
        public string MediationAdapterClassName() { return "GoogleMobileAds.StandIn"; }
    }

    public class InterstitialAd
    {
        private bool loaded, destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public string adUnitId { get; private set; }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("[ads] loading interstitial " + adUnitId);
            AdsFrameDriver.NextFrame(() =>
            {
                if (destroyed) return;
                if (string.IsNullOrEmpty(adUnitId))
                {
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "Invalid request: no ad unit id" });
                    return;
                }
                loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded && !destroyed; }

        public void Show()
        {
            if (!IsLoaded())
            {
                Debug.Log("[ads] interstitial not loaded " + adUnitId);
                return;
            }
            loaded = false;
            Debug.Log("[ads] showing interstitial " + adUnitId);
            AdsFrameDriver.NextFrame(() =>
            {
                if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
                if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
        }
    }

    /// <summary>A hidden persistent object that runs the ads' answers on a following frame, as the SDK answers from its own thread.</summary>
    internal sealed class AdsFrameDriver : MonoBehaviour
    {
        private static AdsFrameDriver driver;
        private static List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        internal static void NextFrame(Action action)
        {
            Ensure();
            pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        /// <summary>Makes the driver for this run if there is none yet; true when it was made.</summary>
        internal static bool Ensure()
        {
            if (driver != null) return false;
            pending.Clear();
            GameObject go = new GameObject("GoogleMobileAds");
            go.hideFlags = HideFlags.HideAndDontSave;
            Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<AdsFrameDriver>();
            return true;
        }

        void Update()
        {
            List<KeyValuePair<int, Action>> due = pending.FindAll(p => p.Key < Time.frameCount);
            pending.RemoveAll(p => p.Key < Time.frameCount);
            foreach (KeyValuePair<int, Action> p in due)
            {
                try { p.Value(); }
                catch (Exception e) { Engine.LogException(e, "GoogleMobileAds"); }
            }
        }
    }
}
