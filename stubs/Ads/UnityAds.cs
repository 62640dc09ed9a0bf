// Stand-in for Unity Ads and Unity Analytics (ad/tracking services, not rebuilt): placements are ready unless AdFill.Available is false; a shown ad finishes at once; analytics calls are printed and kept in Analytics.Sent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public class BannerLoadOptions {
        public Action loadCallback;
        public Action<string> errorCallback;
    }

    public class BannerOptions {
        public Action showCallback, hideCallback;
    }

    public static class Advertisement {
        /// <summary>
        /// Always true in this stub; Unity Ads reports false on platforms it does not support.
        /// </summary>
        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode) {
            isInitialized = true;
            EngineHost.Log("[UnityAds] Initialize " + gameId + (testMode ? " (test mode)" : ""));
        }

        public static bool IsReady(string placementId) {
            return isInitialized && AdFill.Available;
        }

        /// <summary>
        /// The result callback runs before Show returns, unlike Unity Ads, which calls it once the
        /// ad closes.
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions) {
            var result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            EngineHost.Log("[UnityAds] " + placementId + " shown: " + result);
            showOptions?.resultCallback?.Invoke(result);
        }

        public static class Banner {
            public static bool isLoaded { get; internal set; }

            public static void Load(string placementId, BannerLoadOptions options) {
                isLoaded = isInitialized && AdFill.Available;
                EngineHost.Log("[UnityAds] banner " + placementId + (isLoaded ? " loaded" : " no fill"));
                if (isLoaded) {
                    options?.loadCallback?.Invoke();
                } else {
                    options?.errorCallback?.Invoke("No fill");
                }
            }

            internal static Action hidden;

            public static void Show(string placementId, BannerOptions options) {
                if (!isLoaded) return;
                EngineHost.Log("[UnityAds] banner " + placementId + " shown");
                hidden = options?.hideCallback;
                options?.showCallback?.Invoke();
            }

            public static void Hide() {
                EngineHost.Log("[UnityAds] banner hidden");
                Action callback = hidden;
                hidden = null;
                callback?.Invoke();
            }
        }

        internal static void Reset() {
            isInitialized = Banner.isLoaded = false;
            Banner.hidden = null;
        }
    }
}

namespace UnityEngine.Analytics {
    public static class Analytics {
        // Kind is "Transaction" (Name = product id) or "CustomEvent".
        public record Event(string Kind, string Name, decimal Amount, string Currency, IDictionary<string, object> Data);

        public static readonly List<Event> Sent = new List<Event>();
        public static bool enabled { get; set; }

        public static void Transaction(string productId, decimal amount, string currency) {
            Sent.Add(new Event("Transaction", productId, amount, currency, null));
            EngineHost.Log("[UnityAnalytics] Transaction " + productId + " " + amount + " " + currency);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null) {
            Sent.Add(new Event("CustomEvent", customEventName, 0, null, eventData));
            EngineHost.Log("[UnityAnalytics] CustomEvent " + customEventName);
        }

        internal static void Reset() {
            enabled = false;
            Sent.Clear();
        }
    }
}
