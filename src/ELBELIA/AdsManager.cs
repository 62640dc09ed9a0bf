/*
 * Initialize reads the ad settings: testMode sets the shared test flag, and each entry under
 * networks becomes a network built by name, with one NetworkParams per key of its ads object.
 * Networks with a banner key are also kept for banners. Rewarded and banner requests go to the
 * first network, in file order, that reports an ad. A rewarded ad is tracked from StartRewardedAd
 * to AdFinished through the playing network, the callback and the place a reward was reported for,
 * and the two fullscreen events bracket it.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace ELBELIA {
	// The ad layer: the networks named in Resources/AdSettings.json, asked in that order.
	public class AdsManager : HMSingleton<AdsManager> {
		public static event Action OnFullscreenStarted;
		public static event Action OnFullscreenFinished;

		private const string REWARDED_PLACE = "rewarded";
		private const string BANNER_PLACE = "banner";

		/// <summary>
		/// File order is priority order: every search walks this list from the start.
		/// </summary>
		public List<AdNetwork> networks = new List<AdNetwork>();
		private List<AdNetwork> bannerNetworks = new List<AdNetwork>();
		private NetworkApplovin applovin;
		private AdNetwork bannerNetwork;

		private AdNetwork rewardedNetwork;
		private Action<string, bool> rewardedCallback;
		private string rewardedPlace;

		public void Initialize() {
			// The JsonDocument is disposed when the using block ends; a missing property makes
			// GetProperty throw. A second call appends the networks again.
			using (JsonDocument doc = JsonDocument.Parse(Resources.Load<TextAsset>("AdSettings").text)) {
				AdNetwork.enableTestMode = doc.RootElement.GetProperty("testMode").GetBoolean();
				foreach (JsonElement entry in doc.RootElement.GetProperty("networks").EnumerateArray()) {
					List<NetworkParams> list = new List<NetworkParams>();
					foreach (JsonProperty ad in entry.GetProperty("ads").EnumerateObject()) {
						// Each ads value must be a JSON array of strings, so "video": ["a"]
						// becomes NetworkParams("video", ["a"]).
						list.Add(new NetworkParams(ad.Name, ad.Value.Deserialize<string[]>()));
					}
					AdNetwork network = CreateNetwork(entry.GetProperty("name").GetString(), list.ToArray());
					networks.Add(network);
					// A network is a banner candidate only if its ads object has a "banner" key.
					if (list.Exists(x => x.adType == "banner")) {
						bannerNetworks.Add(network);
					}
				}
			}
		}

		private AdNetwork CreateNetwork(string name, NetworkParams[] parameters) {
			switch (name) {
				case "Google":
					return new NetworkGoogle(parameters);
				case "Facebook":
					return new NetworkFacebook(gameObject, parameters);
				case "AppLovin":
					// Set before its set-up: the SDK's load events come to this object while it initializes.
					applovin = new NetworkApplovin(gameObject, new NetworkParams[0]);
					applovin.Initialize(parameters);
					return applovin;
				case "AdColony":
					return new NetworkAdColony(parameters);
				case "Unity":
					return new NetworkUnity(parameters);
				case "AppsFlyer":
					return new NetworkAppsFlyer(parameters);
			}
			// Throwing stops Initialize partway, and the networks already added stay in the lists.
			throw new ArgumentException("Unknown ad network: " + name);
		}

		// The AppLovin SDK sends its events to this object.
		public void onAppLovinEventReceived(string ev) {
			// Events that arrive before an AppLovin network exists are dropped.
			if (applovin != null) {
				applovin.onAppLovinEventReceived(ev);
			}
		}

		/// <summary>
		/// Asks for the given place, while StartRewardedAd always asks for "rewarded".
		/// </summary>
		public bool IsRewardedAdAvailable(string place) {
			foreach (AdNetwork network in networks) {
				if (network.IsAdAvailable(place, "video")) {
					return true;
				}
			}
			return false;
		}

		// The first network with a video plays it; the callback gets the place and whether the reward came.
		public void StartRewardedAd(Action<string, bool> callback) {
			// If no network has a video, nothing happens: the callback is never called and neither
			// fullscreen event is raised.
			foreach (AdNetwork network in networks) {
				if (network.IsAdAvailable(REWARDED_PLACE, "video")) {
					rewardedNetwork = network;
					rewardedCallback = callback;
					// Clears any reward from an earlier ad, so only a RewardsReceived during this
					// ad counts.
					rewardedPlace = null;
					// Raised before PlayAd, so listeners hear of the start before any finish the
					// network reports.
					if (OnFullscreenStarted != null) {
						OnFullscreenStarted();
					}
					network.PlayAd(REWARDED_PLACE, "video");
					return;
				}
			}
		}

		public void ShowBanner() {
			foreach (AdNetwork network in bannerNetworks) {
				if (network.IsAdAvailable(BANNER_PLACE, "banner")) {
					bannerNetwork = network;
					network.PlayAd(BANNER_PLACE, "banner");
					return;
				}
			}
		}

		public void CancelBanner() {
			if (bannerNetwork != null) {
				bannerNetwork.CancelBanner();
				bannerNetwork = null;
			}
		}

		// Every banner still shown or loading.
		public void CancelAllAds() {
			foreach (AdNetwork network in bannerNetworks) {
				// Only networks whose flag says the banner is not cancelled are asked.
				// bannerNetwork is left set, so a later CancelBanner still calls that network.
				if (!network._bannerCanceled) {
					network.CancelBanner();
				}
			}
		}

		internal void RewardsReceived(AdNetwork network, string placeId) {
			// The network is not checked, and the last place reported wins.
			rewardedPlace = placeId;
		}

		internal void AdFinished(AdNetwork network, string placeId) {
			// Finishes from any other network are ignored. After a finish rewardedNetwork is null,
			// so a repeated AdFinished also returns here.
			if (network != rewardedNetwork) {
				return;
			}
			Action<string, bool> callback = rewardedCallback;
			// Example: RewardsReceived("rewarded") then AdFinished("rewarded") gives true; with no
			// reward, null is compared with "rewarded" and gives false.
			bool rewarded = rewardedPlace == placeId;
			// Cleared before the callback, so a callback that starts another rewarded ad keeps its
			// new state.
			rewardedNetwork = null;
			rewardedCallback = null;
			callback(placeId, rewarded);
			if (OnFullscreenFinished != null) {
				OnFullscreenFinished();
			}
		}

		internal void BannerShown(AdNetwork network, int position) {
			// Position 0 is logged as top and any other value as bottom.
			Log.White("Ads: banner of " + network.GetType().Name + " shown at the " + (position == 0 ? "top" : "bottom"));
		}

		internal void BannerHidden(AdNetwork network) {
			Log.White("Ads: banner of " + network.GetType().Name + " hidden");
		}
	}
}
