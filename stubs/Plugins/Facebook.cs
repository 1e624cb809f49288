// Stand-in for the Facebook SDK's app events (Facebook.Unity.FB): no network; it keeps every event it receives and logs it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public sealed class LoggedEvent
        {
            public string Name;
            public float? Value;
            public Dictionary<string, object> Parameters;
        }

        /// <summary>The app events received, in order.</summary>
        public static readonly List<LoggedEvent> Events = new List<LoggedEvent>();

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// This stub marks itself initialized and calls onInitComplete before returning, with no
        /// network. The SDK initializes asynchronously and calls back later.
        /// </summary>
        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            Debug.Log("[fb] initialized");
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { Record("fb_mobile_activate_app", null, null); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Record(logEvent, valueToSum, parameters);
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Dictionary<string, object> all = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
            all["fb_currency"] = currency ?? "USD";
            Record("fb_mobile_purchase", logPurchase, all);
        }

        private static void Record(string name, float? value, Dictionary<string, object> parameters)
        {
            if (!IsInitialized)
            {
                Debug.LogWarning("[fb] " + name + " dropped: FB.Init was not called");
                return;
            }
            LoggedEvent e = new LoggedEvent
            {
                Name = name,
                Value = value,
                Parameters = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters)
            };
            Events.Add(e);
            Debug.Log("[fb] " + name + (value.HasValue ? " " + value.Value : "")
                + (e.Parameters.Count > 0 ? " {" + string.Join(", ", e.Parameters.Select(p => p.Key + "=" + p.Value)) + "}" : ""));
        }
    }
}
