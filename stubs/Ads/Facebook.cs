// Stand-in for the Facebook SDK for Unity (tracking service, not rebuilt): Init succeeds at once; app events are printed and kept in FB.Logged.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB {
        // Kind is "LogPurchase" (Value = amount) or "LogAppEvent" (Value = valueToSum).
        public record Event(string Kind, string Name, float? Value, string Currency, Dictionary<string, object> Parameters);

        public static readonly List<Event> Logged = new List<Event>();
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// onHideUnity and authResponse are ignored here; the real Init calls onHideUnity when
        /// Facebook's own interface hides or shows the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null) {
            IsInitialized = true;
            EngineHost.Log("[Facebook] Init");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() {
            EngineHost.Log("[Facebook] ActivateApp");
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) {
            Logged.Add(new Event("LogPurchase", null, logPurchase, currency, parameters));
            EngineHost.Log("[Facebook] LogPurchase " + logPurchase + " " + currency);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) {
            Logged.Add(new Event("LogAppEvent", logEvent, valueToSum, null, parameters));
            EngineHost.Log("[Facebook] LogAppEvent " + logEvent + (valueToSum == null ? "" : " " + valueToSum));
        }

        internal static void Reset() {
            IsInitialized = false;
            Logged.Clear();
        }
    }
}
