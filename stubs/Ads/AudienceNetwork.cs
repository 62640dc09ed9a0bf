// Stand-in for Facebook Audience Network (ad service, not rebuilt): LoadAd fills at once unless AdFill.Available is false; Show runs the ad to its close.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AudienceNetwork {
    public static class AdSettings {
        public static readonly List<string> TestDevices = new List<string>();

        /// <summary>
        /// Only listed here; the real AddTestDevice tells the network to serve test ads to that
        /// device.
        /// </summary>
        public static void AddTestDevice(string deviceId) {
            TestDevices.Add(deviceId);
        }
    }

    public enum AdSize { BANNER_HEIGHT_50 }

    // Placement id, the handler object and the load step shared by the three ad kinds.
    public abstract class FacebookAd {
        protected string placementId;
        protected bool loaded, disposed;
        public GameObject Handler { get; private set; }

        protected FacebookAd(string placementId) {
            this.placementId = placementId;
        }

        /// <summary>
        /// Here Register only stores the object and callbacks run inside the load or show call; the
        /// real Register hands callbacks to the game object to run on Unity's main thread.
        /// </summary>
        public void Register(GameObject gameObject) {
            Handler = gameObject;
        }

        protected void Load(string what, Action didLoad, Action<string> didFail) {
            if (disposed) return;
            loaded = AdFill.Available;
            EngineHost.Log("[AudienceNetwork] " + what + " " + placementId + (loaded ? " loaded" : " no fill"));
            if (loaded) {
                didLoad?.Invoke();
            } else {
                didFail?.Invoke("No fill");
            }
        }

        public void Dispose() {
            disposed = true;
            loaded = false;
        }
    }

    public class InterstitialAd : FacebookAd {
        public Action InterstitialAdDidLoad, InterstitialAdWillLogImpression, InterstitialAdDidClick,
            InterstitialAdDidClose, InterstitialAdActivityDestroyed;
        public Action<string> InterstitialAdDidFailWithError;

        public InterstitialAd(string placementId) : base(placementId) {
        }

        public void LoadAd() {
            Load("interstitial", InterstitialAdDidLoad, InterstitialAdDidFailWithError);
        }

        public bool Show() {
            if (!loaded || disposed) return false;
            loaded = false;
            EngineHost.Log("[AudienceNetwork] interstitial " + placementId + " shown and closed");
            InterstitialAdWillLogImpression?.Invoke();
            InterstitialAdDidClose?.Invoke();
            return true;
        }
    }

    public class RewardedVideoAd : FacebookAd {
        public Action RewardedVideoAdDidLoad, RewardedVideoAdComplete, RewardedVideoAdWillLogImpression,
            RewardedVideoAdDidClick, RewardedVideoAdDidClose, RewardedVideoAdActivityDestroyed;
        public Action<string> RewardedVideoAdDidFailWithError;

        public RewardedVideoAd(string placementId) : base(placementId) {
        }

        public void LoadAd() {
            Load("rewarded video", RewardedVideoAdDidLoad, RewardedVideoAdDidFailWithError);
        }

        public bool Show() {
            if (!loaded || disposed) return false;
            loaded = false;
            EngineHost.Log("[AudienceNetwork] rewarded video " + placementId + " shown, watched and closed");
            RewardedVideoAdWillLogImpression?.Invoke();
            RewardedVideoAdComplete?.Invoke();
            RewardedVideoAdDidClose?.Invoke();
            return true;
        }
    }

    public class AdView : FacebookAd {
        public Action AdViewDidLoad, AdViewWillLogImpression, AdViewDidClick, AdViewDidFinishClick;
        public Action<string> AdViewDidFailWithError;
        AdSize size;

        public AdView(string placementId, AdSize size) : base(placementId) {
            this.size = size;
        }

        public void LoadAd() {
            Load("banner", AdViewDidLoad, AdViewDidFailWithError);
        }

        public bool Show(double y) {
            if (!loaded || disposed) return false;
            EngineHost.Log("[AudienceNetwork] banner " + placementId + " " + size + " shown at y " + y);
            AdViewWillLogImpression?.Invoke();
            return true;
        }
    }
}

namespace AudienceNetwork.Utility {
    public static class AdUtility {
        // Screen pixels to density-independent points (the host's phone: 1080x1920 at density 3).
        public static double convert(double deviceSize) {
            return deviceSize / 3.0;
        }
    }
}
