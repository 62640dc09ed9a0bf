/*
 * Wraps the AdColony SDK as an AdNetwork that serves "video" interstitials. InitTracking or
 * InitVideo configures the SDK once, and InitVideo also subscribes the SDK callbacks and supplies
 * zone ids from its parameters. When configuration completes, the zone list is replaced by the
 * SDK's zones and RequestAd asks for one interstitial, moving to the next zone on each request.
 * The loaded ad is held in Ad, which IsAdAvailable checks and PlayAd shows. Closing, expiring or
 * failing leads to another request, and failures are retried at most twice in a row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELBELIA {
	public class NetworkAdColony : AdNetwork {
		private string _appId;
		
		private string[] _zones;
		private int zoneIndex;
		/// <summary>
		/// Retries left after consecutive request failures; it is reset to 2 whenever an ad loads.
		/// </summary>
		private int failsCount = 2;

		private AdColony.InterstitialAd Ad;

		private bool configured;
		
		public NetworkAdColony(NetworkParams[] parameters) : base(parameters) {
		}

		override public void InitTracking(string[] parameters) {
			// Shares the configured flag with InitVideo, so only the first of the two to run
			// configures the SDK; this path passes no zones and subscribes no callbacks.
			if(configured) return;
			
			_appId = parameters[0];
			_zones = new string[0];
			
			DebugLog("Init Tracking with appId: " + _appId);
			
			AdColony.AppOptions options = new AdColony.AppOptions();
			
			options.DisableLogging = !enableTestMode;
			options.AdOrientation = AdColony.AdOrientationType.AdColonyOrientationAll;
			
			AdColony.Ads.Configure(_appId, options, _zones);
			
			configured = true;
		}

		override public void InitVideo(string[] parameters) {
			if(configured) return;
						
			_appId = parameters[0];
			
			DebugLog("Init Video with appId: " + _appId);
			
			// parameters[0] is the app id and the rest are zones, e.g. {app, z1, z2} gives _zones
			// {z1, z2}.
			_zones = new string[parameters.Length - 1];
			
			for (int i = 0; i < _zones.Length; i++) {
				_zones[i] = parameters[i + 1];
				DebugLog("active zone: " + _zones[i]);
			}
			
			AdColony.Ads.OnConfigurationCompleted += ConfigurationCompleted;
			
			AdColony.Ads.OnRequestInterstitial += RequestInterstitial;
			
			AdColony.Ads.OnRequestInterstitialFailed += RequestInterstitialFailed;
			
			AdColony.Ads.OnOpened += Opened;

			AdColony.Ads.OnClosed += Closed;

			AdColony.Ads.OnExpiring += Expiring;
			
			var options = new AdColony.AppOptions();
			options.DisableLogging = !enableTestMode;
			options.AdOrientation = AdColony.AdOrientationType.AdColonyOrientationAll;
			
			AdColony.Ads.Configure(_appId, options, _zones);

			configured = true;	
		}
		
		void RequestAd() {
			// Clearing Ad first makes IsAdAvailable report false until OnRequestInterstitial
			// delivers the new ad.
			Ad = null;
			if(_zones.Length == 0) return;
			
			var zone_id = _zones[zoneIndex];
			
			AdColony.AdOptions adOptions = new AdColony.AdOptions();
			adOptions.ShowPrePopup = false;
			adOptions.ShowPostPopup = false;
			
			DebugLog("RequestInterstitialAd: " + zone_id);
			
			AdColony.Ads.RequestInterstitialAd(zone_id, adOptions);
			
			// Advances round-robin, so a retry after a failure asks the next zone; with two zones
			// the order is 0, 1, 0, and so on.
			zoneIndex++;
			
			if(zoneIndex >= _zones.Length) zoneIndex = 0;
		}
		
		override public bool IsAdAvailable(string placeId, string adType, bool incrementRuns = false) {
			var ret = false;
			
			switch (adType) {
				case "video":
					ret = Ad != null && !Ad.Expired;
					
					if(!ret) {
						DebugLog("Video is NOT available");
					} else {
						DebugLog("Video is available");
					}
					break;
			}
			
			return ret;
		}

		override public bool PlayAd(string placeId, string adType, Dictionary<string, string> parameters = null) {
			var ret = false;
			
			switch (adType) {
				case "video":
					if(IsAdAvailable(placeId, adType)) {
						DebugLog("Play Video");
						ret = true;
						AdColony.Ads.ShowAd(Ad);
						startedPlaceId = placeId;
					} else {
						DebugLog("Can't Play Video Not Available");
					}
					break;
			}
			
			return ret;
		}
		//ADCOLONY
		void ConfigurationCompleted(List<AdColony.Zone> zones_) {
			DebugLog(" Ads.OnConfigurationCompleted called");
			
			// On a null or empty list nothing is requested.
			if(zones_ == null || zones_.Count <= 0) {
				DebugLog("Configure Failed");
			} else {
				string[] newzones = new string[zones_.Count];
				var count = 0;
				for (int i = 0; i < zones_.Count; i++) {
					if(!string.IsNullOrEmpty(zones_[i].Identifier)) {
						newzones[count++] = zones_[i].Identifier;
					}
				}
				
				// Only non-empty identifiers are kept, and if there are none the zones from
				// InitVideo stay; e.g. {"a", "", "b"} yields {"a", "b"}.
				if(count > 0) {
					_zones = new string[count];
					for (int i = 0; i < count; i++) {
						_zones[i] = newzones[i];
					}
				}
				
				zoneIndex = 0;
				
				RequestAd();
			}
		}

		void RequestInterstitial(AdColony.InterstitialAd ad_) {
			DebugLog("Ads.OnRequestInterstitial called");
			Ad = ad_;
			failsCount = 2;
		}
		
		void RequestInterstitialFailed() {
			DebugLog("Ads.OnRequestInterstitialFailed called");
			// With failsCount at 2, two failures in a row each retry (2 to 1, then 1 to 0); a
			// third stops requesting until RequestAd is called from another path.
			if(failsCount > 0) {
				failsCount--;
				RequestAd();
			}
		}

		void Opened(AdColony.InterstitialAd ad_) {
			DebugLog("Ads.OnOpened called");
		}

		void Closed(AdColony.InterstitialAd ad_) {
			DebugLog("Ads.OnClosed called, expired: " + ad_.Expired);
			
			// Rewards and finish are reported for the place passed to PlayAd, whatever way the ad
			// ended, before the next ad is requested.
			if(startedPlaceId != null) {
				RewardsReceived(startedPlaceId);
				AdFinished(startedPlaceId);
			}
			RequestAd();
		}

		//Notices that an ad will expire soon, but may be still shown.
		void Expiring(AdColony.InterstitialAd ad_) {
			DebugLog("Ads.OnExpiring called");
			// RequestAd nulls Ad, so the expiring ad is no longer offered even though it might
			// still play.
			RequestAd();
		}
	}
}
