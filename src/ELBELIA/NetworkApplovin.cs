/*
 * Adapts the AppLovin SDK to AdNetwork for "image" interstitials, rewarded "video" and "banner"
 * ads. Every Init method stores the SDK key and calls Configure, which sets up the SDK and
 * registers the handler object's name as listener only once; the image and video inits also start
 * loading. Availability and playback query the SDK directly. Results arrive as strings through
 * onAppLovinEventReceived, which reloads ads, reports rewards and finishes, and keeps the banner
 * state that CancelBanner and UpdateBanner also use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELBELIA {
	public class NetworkApplovin : AdNetwork {
		private string _sdkKey;
		private string _listenerName;
		private bool _configured = false;
		/// <summary>
		/// Set by REWARDAPPROVEDINFO and read at HIDDENREWARDED, so rewards are granted only when
		/// the SDK approved the view; PlayAd clears it before each show.
		/// </summary>
		private bool _rewardsReceived = false;
		/// <summary>
		/// Allows one automatic reload per run of load failures; each successful load restores it
		/// to 1.
		/// </summary>
		private int _imageTryReload = 1;
		private int _videoTryReload = 1;

		public NetworkApplovin(GameObject handler, NetworkParams[] parameters) {
			_listenerName = handler.name;

			this.Initialize(parameters);
		}

		override public string LogsColor() {
			return "yellow";
		}

		override public void InitTracking(string[] parameters) {
			this._sdkKey = parameters[0];
			
			this.DebugLog("Init Tracking with sdkKey: " + this._sdkKey);

			Configure();
		}

		override public void InitImage(string[] parameters) {
			this._sdkKey = parameters[0];
			
			this.DebugLog("Init Image with sdkKey: " + this._sdkKey);
			
			Configure();
			
			AppLovin.PreloadInterstitial();
		}

		override public void InitVideo(string[] parameters) {
			this._sdkKey = parameters[0];
			
			this.DebugLog("Init Video with sdkKey: " + this._sdkKey);

			Configure();

			AppLovin.LoadRewardedInterstitial();
		}

		override public void InitBanner(string[] parameters) {
			this._sdkKey = parameters[0];

			this.DebugLog("Init Banner with sdkKey: " + this._sdkKey);
			
			if(parameters.Length > 1) {
				// Invariant culture makes "2.5" parse as 2.5 on any device locale; a malformed
				// value throws.
				this._bannerReloadTime = float.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture);
				
				this.DebugLog("reload time:" + this._bannerReloadTime + ", parameter: " + parameters[1]);
			}
			
			Configure();
		}
		
		/// <summary>
		/// Because of the _configured guard, the SDK receives the key from the first Init call;
		/// keys passed to later calls are stored but not applied.
		/// </summary>
		private void Configure()
		{
			if (!this._configured)
			{
				AppLovin.SetSdkKey(this._sdkKey);
				AppLovin.InitializeSdk();
				AppLovin.SetUnityAdListener(this._listenerName);
				this._configured = true;
			}
		}
		
		override public bool IsAdAvailable(string placeId, string adType, bool incrementRuns = false) {
			bool ret = false;

			switch (adType) {
				case "image":
					ret = AppLovin.HasPreloadedInterstitial();

					if (!ret) {
						this.DebugLog("Image is NOT available.");
					} else {
						this.DebugLog("Image is available.");
					}
					break;
				case "video":
					ret = AppLovin.IsIncentInterstitialReady();

					if (!ret) {
						this.DebugLog("Video is NOT available.");
					} else {
						this.DebugLog("Video is available.");
					}
					break;
				case "banner":
					// Banners are always reported available; load problems surface later through
					// LOADBANNERFAILED.
					ret = true;
					
					this.DebugLog("Banner is available.");
					break;
			}

			return ret;
		}

		override public bool PlayAd(string placeId, string adType, Dictionary<string, string> parameters = null) {
			bool ret = false;
			
			switch (adType) {
				case "image":
					if (AppLovin.HasPreloadedInterstitial()) {
						this.DebugLog("Image Show");

						ret = true;
						startedPlaceId = placeId;

						AppLovin.ShowInterstitial();
					}
					break;
				case "video":
					if (AppLovin.IsIncentInterstitialReady()) {
						this.DebugLog("Video Show");

						ret = true;
						_rewardsReceived = false;
						startedPlaceId = placeId;

						AppLovin.ShowRewardedInterstitial();
					}
					break;
				case "banner":
					// Position defaults to 0 unless the parameters carry
					// am.kAdsSettingsPlacePosition, and int.Parse throws on a non-numeric value.
					// This case leaves ret false, so PlayAd returns false for banners.
					this._bannerPosition = 0;

					if (parameters != null && parameters.ContainsKey("am.kAdsSettingsPlacePosition")) {
						this._bannerPosition = int.Parse(parameters["am.kAdsSettingsPlacePosition"]);
					}
					
					this.DebugLog("Banner Show: " + this._bannerPosition);
					
					this.StartBanner();
					break;
			}
			
			return ret;
		}


		private void StartBanner() {
			this.DebugLog("StartBanner");
			
			_bannerCanceled = false;
			
			// Position 0 and any other position pass different vertical arguments to the SDK.
			AppLovin.ShowAd(-10000f, _bannerPosition == 0 ? -40000f : -50000f);
		}

		override public void CancelBanner() {
			this.DebugLog("CancelBanner: " + this._bannerPosition);

			_bannerCanceled = true;
			// State 0 marks the banner as not shown. This stops UpdateBanner from re-showing it
			// and lets the next DISPLAYEDBANNER report it again.
			_bannerState = 0;
			
			this.AdBannerHidden();

			AppLovin.HideAd();
		}

		override public void UpdateBanner() {
			// Only a banner that has been displayed and not cancelled is shown again at the
			// current position.
			if(this._bannerState != 0) {
				this.DebugLog("UpdateBanner position: " + this._bannerPosition);
				
				AppLovin.ShowAd(-10000f, _bannerPosition == 0 ? -40000f : -50000f);
			}
		}
		
		//public method
		public void onAppLovinEventReceived (string ev)
		{
			this.DebugLog ("onAppLovinEventReceived: " + ev);
			// Checks run in order and the first match wins; LOADINTERFAILED must match exactly,
			// while the others only need to appear in the string.
			if (ev.Contains ("LOADEDINTER")) {
				this.DebugLog ("Image was successfully loaded.");
				_imageTryReload = 1;
				// An interstitial ad was successfully loaded and can now be shown.
			} else if (ev.Equals ("LOADINTERFAILED")) {
				this.DebugLog ("Image failed to load.");
				// An interstitial ad failed to load.
				if(_imageTryReload > 0) {
					_imageTryReload--;
					AppLovin.PreloadInterstitial();
				}
			} else if (ev.Contains ("DISPLAYEDINTER")) {
				this.DebugLog ("Image was shown.");
				// An interstitial ad was displayed.
			} else if (ev.Contains ("HIDDENINTER")) {
				this.DebugLog ("Image was closed.");
				// An interstitial ad was closed.
				if(startedPlaceId != null) {
					AdFinished(startedPlaceId);
				}
				AppLovin.PreloadInterstitial();
			} else if (ev.Contains ("LOADEDREWARDED")) {
				this.DebugLog ("Video was successfully loaded.");
				_videoTryReload = 1;
				// A rewarded video was successfully loaded.
			} else if (ev.Contains ("LOADREWARDEDFAILED")) {
				this.DebugLog ("Video failed to load.");
				// A rewarded video failed to load.
				if(_videoTryReload > 0) {
					_videoTryReload--;
					AppLovin.LoadRewardedInterstitial();
				}
			} else if (ev.Contains ("REWARDAPPROVEDINFO")) {
				this.DebugLog ("Video finished.");
				_rewardsReceived = true;
				// A rewarded video was watched to completion.
			} else if (ev.Contains ("HIDDENREWARDED")) {
				this.DebugLog ("Video was closed.");
				// An rewarded video was closed.
				if(startedPlaceId != null) {
					// A video closed without reward approval still reports the finish, but no
					// reward.
					if(_rewardsReceived) {
						RewardsReceived(startedPlaceId);
					}
					AdFinished(startedPlaceId);
				}
				AppLovin.LoadRewardedInterstitial();
			} else if (ev.Contains ("LOADEDBANNER")) {
				this.DebugLog ("Banner was successfully loaded.");
				// A banner ad was successfully loaded.
			} else if (ev.Contains ("LOADBANNERFAILED")) {
				this.DebugLog ("Banner failed to load.");
				// A banner ad failed to load.
				this.CancelBanner();
			} else if (ev.Contains ("DISPLAYEDBANNER")) {
				this.DebugLog ("Banner was shown.");
				// A banner ad was shown.
				if(_bannerState == 0) {
					_bannerState = (this._bannerPosition == 0 ? 1 : (-1));
					
					AdBannerShown(_bannerPosition);
				}
			}
			else if (ev.Contains ("HIDDENBANNER")) {
				this.DebugLog ("Banner was closed.");
				// A banner ad was closed.
			}
		}
		
	}
}
