// Stand-in for the AdColony SDK (ad service, not rebuilt): Configure completes at once, requests fill unless AdFill.Available is false, ShowAd opens the ad and closes it on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdColony {
    public enum AdOrientationType { AdColonyOrientationAll }

    public class AppOptions {
        public bool DisableLogging;
        public AdOrientationType AdOrientation;
    }

    public class AdOptions {
        public bool ShowPrePopup, ShowPostPopup;
    }

    public class Zone {
        public string Identifier;
    }

    public class InterstitialAd {
        public string ZoneId;
        public bool Expired;
    }

    public static class Ads {
        public static event Action<List<Zone>> OnConfigurationCompleted;
        public static event Action<InterstitialAd> OnRequestInterstitial, OnOpened, OnClosed, OnExpiring;
        public static event Action OnRequestInterstitialFailed;

        public static void Configure(string appId, AppOptions appOptions, params string[] zoneIds) {
            var zones = new List<Zone>();
            foreach (var id in zoneIds) zones.Add(new Zone { Identifier = id });
            EngineHost.Log("[AdColony] Configure " + appId + " zones " + string.Join(",", zoneIds));
            OnConfigurationCompleted?.Invoke(zones);
        }

        public static void RequestInterstitialAd(string zoneId, AdOptions adOptions) {
            bool filled = AdFill.Available;
            EngineHost.Log("[AdColony] request " + zoneId + (filled ? " filled" : " no fill"));
            if (filled) {
                OnRequestInterstitial?.Invoke(new InterstitialAd { ZoneId = zoneId });
            } else {
                OnRequestInterstitialFailed?.Invoke();
            }
        }

        // The network notes which place started the ad only after ShowAd returns: the close comes a frame later.
        public static void ShowAd(InterstitialAd ad) {
            if (ad == null || ad.Expired) return;
            EngineHost.Log("[AdColony] video " + ad.ZoneId + " shown");
            ad.Expired = true;
            OnOpened?.Invoke(ad);
            SdkStandIns.NextFrame("AdColony", () => {
                EngineHost.Log("[AdColony] video " + ad.ZoneId + " watched and closed");
                OnClosed?.Invoke(ad);
            });
        }

        internal static void Reset() {
            OnConfigurationCompleted = null;
            OnRequestInterstitial = OnOpened = OnClosed = OnExpiring = null;
            OnRequestInterstitialFailed = null;
        }
    }
}
