/*
 * Connects the Audience Network SDK for "image" interstitials, rewarded "video" and "banner" ads,
 * and the Facebook SDK for app activation, purchases and events. The image and video inits each
 * build an ad object, register it with the handler object, attach callbacks and start loading.
 * Load flags set in those callbacks gate IsAdAvailable and PlayAd. Closing an ad reports the
 * finish, plus the reward for completed videos, once and then builds and loads a fresh instance.
 * Banners are created on the first banner PlayAd and reloaded by UpdateBanner, and tracking works
 * only after FB.Init has completed.
 */
using AudienceNetwork;
using AudienceNetwork.Utility;
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace ELBELIA {
	public class NetworkFacebook : AdNetwork {
		private GameObject _handler = null;

		private string _imagePlacementId;
		private bool _imageLoaded = false;
		/// <summary>
		/// Guards the close handlers: both the close event and the activity-destroyed event can
		/// arrive, and only the first one reports the finish and reloads.
		/// </summary>
		private bool _imageClosed = false;
		/// <summary>
		/// Allows one automatic retry per run of load failures; a successful load restores it to 1.
		/// </summary>
		private int _imageTryReload = 1;
		private InterstitialAd interstitialAd;

		private string _videoPlacementId;
		private bool _videoLoaded = false;
		private bool _videoClosed = false;
		private int _videoTryReload = 1;
		/// <summary>
		/// Set when the video completes, cleared in PlayAd, and read on close to decide whether
		/// rewards are granted.
		/// </summary>
		private bool _rewardsReceived = false;
		private RewardedVideoAd rewardedVideo;
		
		private string _bannerPlacementId;
		private AdView bannerAdView;

		public NetworkFacebook(GameObject handler, NetworkParams[] parameters) {
			this._handler = handler;

			//Debug Devices
			if(enableTestMode) {
				// Registers a test device only in test mode, before Initialize is called.
				AdSettings.AddTestDevice("TEST_DEVICE_ID");
			}

			this.Initialize(parameters);
		}

		override public void InitImage(string[] parameters) {
			this._imagePlacementId = parameters[0];
			
			this.DebugLog("Init Image with imagePlacementId: " + this._imagePlacementId);
			
			// Use different ID for each ad placement in your app.
			var adUnitId = this._imagePlacementId;

			// Call InitImageWithUnitId with a valid placement ID.
			if (string.IsNullOrEmpty(adUnitId)) {
				// An empty placement id leaves interstitialAd null, so images are never reported
				// available.
				this.DebugLog("Failed to initialize Image. placementId is null or empty.");
			} else {
				InitImageWithUnitId(adUnitId);
			}
		}

		override public void InitVideo(string[] parameters) {
			this._videoPlacementId = parameters[0];
			
			this.DebugLog("Init Video with videoPlacementId: " + this._videoPlacementId);
			
			// Use different ID for each ad placement in your app.
			var adUnitId = this._videoPlacementId;

			// Call InitVideoWithUnitId with a valid placement ID.
			if (string.IsNullOrEmpty(adUnitId)) {
				this.DebugLog("Failed to initialize Image. placementId is null or empty.");
			} else {
				InitVideoWithUnitId(adUnitId);
			}
		}

		override public void InitBanner(string[] parameters) {
			this._bannerPlacementId = parameters[0];

			this.DebugLog("Init Banner with bannerPlacementId: " + this._bannerPlacementId);

			if(parameters.Length > 1) {
				this._bannerReloadTime = float.Parse(parameters[1], System.Globalization.CultureInfo.InvariantCulture);
				
				this.DebugLog("reload time:" + this._bannerReloadTime + ", parameter: " + parameters[1]);
			}

			// Only the id and the reload time are stored here; the banner view is created on the
			// first banner PlayAd.
			if (string.IsNullOrEmpty(this._bannerPlacementId)) {
				this.DebugLog("Failed to initialize Banner. placementId is null or empty.");
			}
		}
		
		override public bool IsAdAvailable(string placeId, string adType, bool incrementRuns = false) {
			bool ret = false;
			
			switch (adType) {
				case "image":
					ret = interstitialAd != null && _imageLoaded;

					if (!ret) {
						this.DebugLog("Image is NOT available.");
					} else {
						this.DebugLog("Image is available.");
					}
					break;
				case "video":
					ret = rewardedVideo != null && _videoLoaded;

					if (!ret) {
						this.DebugLog("Video is NOT available.");
					} else {
						this.DebugLog("Video is available.");
					}
					break;
				case "banner":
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
					if (interstitialAd != null && _imageLoaded) {
						this.DebugLog("Image Show");

						ret = true;
						startedPlaceId = placeId;
						// Clearing the loaded flag before showing blocks a second PlayAd until the
						// next load. Resetting the closed flag arms the close handlers for this
						// show.
						_imageLoaded = false;
						_imageClosed = false;
						interstitialAd.Show();
					}
					break;
				case "video":
					if (rewardedVideo != null && _videoLoaded) {
						this.DebugLog("Video Show");

						ret = true;
						startedPlaceId = placeId;
						_videoLoaded = false;
						_videoClosed = false;
						_rewardsReceived = false;
						rewardedVideo.Show();
					}
					break;
				case "banner":
					this._bannerPosition = 0;

					if (parameters != null && parameters.ContainsKey("am.kAdsSettingsPlacePosition")) {
						// A non-numeric position throws from int.Parse. This case leaves ret
						// false, so PlayAd returns false for banners.
						this._bannerPosition = int.Parse(parameters["am.kAdsSettingsPlacePosition"]);
					}
					
					this.DebugLog("Banner Show: " + this._bannerPosition);
					
					this.StartBannerWithUnitId(this._bannerPlacementId);
					break;
			}
			
			return ret;
		}

		override public void CancelBanner() {
			this.DebugLog("CancelBanner: " + this._bannerPosition);

			_bannerCanceled = true;
			_bannerState = 0;
			
			this.AdBannerHidden();

			if (bannerAdView != null) {
				try {
					// The finally clears the field even if Dispose throws, so the next
					// StartBannerWithUnitId builds a new view.
					bannerAdView.Dispose();
				} finally {
					bannerAdView = null;
				}
			}
		}

		override public void UpdateBanner() {
			// Reloads only a banner that is shown; the resulting AdViewDidLoad does not show it
			// again because _bannerState is already nonzero.
			if(bannerAdView != null && this._bannerState != 0) {
				this.DebugLog("UpdateBanner position: " + this._bannerPosition);

				bannerAdView.LoadAd();
			}
		}

		/// <summary>
		/// Builds a new interstitial for the id, replacing any previous one, and starts its load.
		/// It is also called for retries after failures and for reloads after each close.
		/// </summary>
		private void InitImageWithUnitId(string adUnitId) {
			this.DebugLog("Initialize Image using placementId: " + adUnitId);
			
			// Dispose any previous instance.
			if (interstitialAd != null) {
				interstitialAd.Dispose();
			}
			
			// Create the instance.
			interstitialAd = new InterstitialAd(adUnitId);
			
			// Set the delegates.
			interstitialAd.Register(this._handler);
			interstitialAd.InterstitialAdDidLoad = () => {
				DebugLog("Image ad loaded.");
				_imageLoaded = true;
				_imageTryReload = 1;
			};
			interstitialAd.InterstitialAdDidFailWithError = (string error) => {
				DebugLog("Image ad failed to load with error: " + (error == null ? "null" : error));
				
				// The failed instance is disposed and nulled before retrying, so the recursive
				// call skips its own dispose step. With _imageTryReload at 1 one retry follows,
				// and a second failure stops loading until a close or a new InitImage.
				interstitialAd.Dispose();
				interstitialAd = null;
				
				if(_imageTryReload > 0) {
					_imageTryReload--;
					InitImageWithUnitId(this._imagePlacementId);
				}
			};
			interstitialAd.InterstitialAdWillLogImpression = () => {
				DebugLog("Image ad logged impression.");
			};
			interstitialAd.InterstitialAdDidClick = () => {
				DebugLog("Image ad clicked.");
			};
			interstitialAd.InterstitialAdDidClose = () => {
				DebugLog("Image ad closed.");
				
				// Finishes the shown ad and immediately starts loading the next one.
				if(!_imageClosed) {
					_imageClosed = true;
					
					AdFinished(startedPlaceId);
					
					InitImageWithUnitId(this._imagePlacementId);
				}
			};
			interstitialAd.InterstitialAdActivityDestroyed = () => {
				DebugLog("Image activity destroyed.");
				
				if(!_imageClosed) {
					_imageClosed = true;
					
					AdFinished(startedPlaceId);
					
					InitImageWithUnitId(this._imagePlacementId);
				}
			};
			
			// Initiate the request to load the ad.
			interstitialAd.LoadAd();
		}
		
		/// <summary>
		/// Follows the same lifecycle as InitImageWithUnitId and also records completion for
		/// rewards.
		/// </summary>
		private void InitVideoWithUnitId(string adUnitId) {
			this.DebugLog("Initialize Video using placementId: " + adUnitId);
						
			// Dispose any previous instance.
			if (rewardedVideo != null) {
				rewardedVideo.Dispose();
			}
			
			// Create the instance.
			rewardedVideo = new RewardedVideoAd(adUnitId);
			
			// Set the delegates.
			rewardedVideo.Register(_handler);
			rewardedVideo.RewardedVideoAdDidLoad = delegate () {
				DebugLog("Video ad loaded.");
				_videoLoaded = true;
				_videoTryReload = 1;
			};
			rewardedVideo.RewardedVideoAdComplete = delegate () {
				DebugLog("Video ad complete.");
				_rewardsReceived = true;
			};
			rewardedVideo.RewardedVideoAdDidFailWithError = (string error) => {
				DebugLog("Video ad failed to load with error: " + (error == null ? "null" : error));
				
				rewardedVideo.Dispose();
				rewardedVideo = null;
				
				if(_videoTryReload > 0) {
					_videoTryReload--;
					InitVideoWithUnitId(this._videoPlacementId);
				}
			};
			rewardedVideo.RewardedVideoAdWillLogImpression = () => {
				DebugLog("Video ad logged impression.");
			};
			rewardedVideo.RewardedVideoAdDidClick = () => {
				DebugLog("Video ad clicked.");
			};
			rewardedVideo.RewardedVideoAdDidClose = () => {
				DebugLog("Video ad closed.");
				
				if(!_videoClosed) {
					_videoClosed = true;
					
					// Rewards are granted only if RewardedVideoAdComplete fired during this show.
					if(_rewardsReceived) this.RewardsReceived(startedPlaceId);
					
					AdFinished(startedPlaceId);
					
					InitVideoWithUnitId(this._videoPlacementId);
				}
			};
			rewardedVideo.RewardedVideoAdActivityDestroyed = () => {
				DebugLog("Video activity destroyed.");

				if(!_videoClosed) {
					_videoClosed = true;
					
					if(_rewardsReceived) this.RewardsReceived(startedPlaceId);
					
					AdFinished(startedPlaceId);
					
					InitVideoWithUnitId(this._videoPlacementId);
				}
			};
			
			// Initiate the request to load the ad.
			rewardedVideo.LoadAd();
		}

		private void StartBannerWithUnitId(string placementId) {
			this.DebugLog("StartBannerWithUnitId: " + placementId);

			_bannerCanceled = false;
			
			// The view is created once and reused; because CancelBanner disposes it, the next call
			// builds a new one.
			if (bannerAdView == null) {
				bannerAdView = new AdView(placementId, AdSize.BANNER_HEIGHT_50);
				bannerAdView.Register(this._handler);
				bannerAdView.AdViewDidLoad = () => {
					DebugLog("Banner loaded. Canceled: "+_bannerCanceled);
					
					// Shows the banner only if it was not cancelled meanwhile, is not already
					// shown, and the view still exists.
					if(!_bannerCanceled && this._bannerState == 0 && bannerAdView != null) {
						// Position 0 places it at offset 0; other positions place it at the
						// converted screen height minus the 50-unit banner height.
						double bannerHeight = (_bannerPosition == 0 ? 0 : ((AdUtility.convert(Screen.height))-50));
						
						bannerAdView.Show(bannerHeight);
						
						// 1 marks position 0 and -1 any other position; CancelBanner resets it to
						// 0.
						this._bannerState = (this._bannerPosition == 0 ? 1 : (-1));
						
						AdBannerShown(_bannerPosition);
					}
				};
				bannerAdView.AdViewDidFailWithError = (string error) => {
					DebugLog("Banner failed to load with error: " + (error == null ? "null" : error));
					CancelBanner();
				};
				bannerAdView.AdViewWillLogImpression = () => {
					DebugLog("Banner logged impression.");
				};
				bannerAdView.AdViewDidClick = () => {
					DebugLog("Banner clicked.");
				};
				bannerAdView.AdViewDidFinishClick = () => {
					DebugLog("Banner finish click.");
				};
			}
			bannerAdView.LoadAd();
		}

		override public void InitTracking(string[] parameters) {
			if (parameters != null && parameters.Length > 0) {
				// An optional first parameter sets the revenue multiplier; a malformed value
				// throws.
				this._revenueMultiplier = float.Parse(parameters[0], System.Globalization.CultureInfo.InvariantCulture);
			}

			this.DebugLog("Init Tracking, revenue multiplier: " + this._revenueMultiplier);

			this.InitFacebook();
		}

		override public void ActivateApp() {
			this.DebugLog("Activate App");

			this.InitFacebook();
		}

		override public bool TrackPurchase(string productId, float revenue, string currencyCode) {
			// Returns false until FB.Init has completed.
			if(!FB.IsInitialized) return false;

			this.DebugLog("Track purchase: " + productId + ", revenue: " + revenue+" "+currencyCode);

			// The logged amount is revenue times the multiplier, e.g. 10 with 0.5 logs 5.
			FB.LogPurchase (revenue * this._revenueMultiplier, currencyCode, null);

			return true;
		}

		virtual public bool TrackEvent(string eventKey, Dictionary<string, object> dic = null) {
			if(!FB.IsInitialized) return false;

			this.DebugLog("Track event: " + eventKey);

			if (dic == null) {
				FB.LogAppEvent (eventKey);
			} else {
				Dictionary<string, string> d = new Dictionary<string, string>();
				foreach (KeyValuePair<string, object> entry in dic) {
					d.Add (entry.Key, System.Convert.ToString(entry.Value));
				}

				// Events with values are logged with a value-to-sum of 0.
				FB.LogAppEvent (eventKey, 0f, dic);
			}
			
			return true;
		}

		/// <summary>
		/// Static, so every instance reuses the same callback delegate.
		/// </summary>
		private static InitDelegate initCallback;
		private void InitFacebook() {
			// When the SDK is already initialized only activation is needed; otherwise activation
			// waits for OnInitComplete.
			if (FB.IsInitialized) {
				FB.ActivateApp ();
				
				return;
			}
			if (NetworkFacebook.initCallback == null) {
				NetworkFacebook.initCallback = new InitDelegate (OnInitComplete);
			}
			FB.Init (NetworkFacebook.initCallback, null, null);
		}

		private static void OnInitComplete() {
			FB.ActivateApp ();
		}
	}
}
