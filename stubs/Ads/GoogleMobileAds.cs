// Stand-in for the Google Mobile Ads SDK (ad service, not rebuilt): loads fill at once unless AdFill.Available is false; Show runs the ad to its close.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api {
    public static class MobileAds {
        public static void Initialize(string appId) {
            EngineHost.Log("[AdMob] Initialize " + appId);
        }
    }

    public class AdRequest {
        public List<string> TestDevices = new List<string>();

        public class Builder {
            public AdRequest Build() {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdSize {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public int Width, Height;

        public AdSize(int width, int height) {
            Width = width;
            Height = height;
        }
    }

    public enum AdPosition { Top, Bottom }

    // The events and the load/fill step shared by the three ad kinds.
    public abstract class GoogleAd {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        protected bool loaded;
        protected string unitId;

        protected void Load(string what) {
            loaded = AdFill.Available;
            EngineHost.Log("[AdMob] " + what + " " + unitId + (loaded ? " loaded" : " no fill"));
            if (loaded) {
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            } else {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
            }
        }

        protected void Opening() {
            OnAdOpening?.Invoke(this, EventArgs.Empty);
        }

        protected void Closed() {
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() {
            return loaded;
        }
    }

    public class InterstitialAd : GoogleAd {
        public InterstitialAd(string adUnitId) {
            unitId = adUnitId;
        }

        /// <summary>
        /// The request is ignored here, unlike the real SDK.
        /// </summary>
        public void LoadAd(AdRequest request) {
            Load("interstitial");
        }

        public void Show() {
            if (!loaded) return;
            loaded = false;
            EngineHost.Log("[AdMob] interstitial " + unitId + " shown and closed");
            Opening();
            Closed();
        }

        public void Destroy() {
            loaded = false;
        }
    }

    public class RewardBasedVideoAd : GoogleAd {
        static RewardBasedVideoAd instance;
        public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) {
            unitId = adUnitId;
            Load("rewarded video");
        }

        public void Show() {
            if (!loaded) return;
            loaded = false;
            EngineHost.Log("[AdMob] rewarded video " + unitId + " shown, watched and closed");
            Opening();
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // Type and amount are fixed here; the real SDK passes the reward set for the ad unit.
            OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
            Closed();
        }

        internal static void Reset() {
            instance = null;
        }
    }

    public class BannerView : GoogleAd {
        AdPosition position;

        public BannerView(string adUnitId, AdSize size, AdPosition position) {
            unitId = adUnitId;
            this.position = position;
        }

        /// <summary>
        /// The real banner shows as soon as it loads; here only Show logs it, whether or not it
        /// loaded.
        /// </summary>
        public void LoadAd(AdRequest request) {
            Load("banner");
        }

        public void Show() {
            EngineHost.Log("[AdMob] banner " + unitId + " shown at " + position);
        }

        public void Destroy() {
            loaded = false;
            EngineHost.Log("[AdMob] banner " + unitId + " removed");
        }
    }
}
