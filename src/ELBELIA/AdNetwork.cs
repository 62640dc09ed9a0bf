/*
 * Gives every ad network one shape. Subclasses override the Init hooks and the availability, play,
 * banner and tracking methods; the defaults here do nothing or answer false, and logs are cyan.
 * The protected helpers forward an ad's finish, reward and banner show or hide to the AdsManager
 * instance, passing this network so the manager can tell whose ad it was.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELBELIA {
	// The base of every ad network: Initialize calls the Init of each ad type given; the network reports to AdsManager.
	public class AdNetwork {
		/// <summary>
		/// Static, so one setting covers every network; AdsManager sets it from the settings file.
		/// </summary>
		public static bool enableTestMode;

		public string startedPlaceId;
		public int _bannerPosition;
		public int _bannerState;
		/// <summary>
		/// Starts true, and CancelAllAds skips any network whose flag is still true.
		/// </summary>
		public bool _bannerCanceled = true;
		public float _bannerReloadTime;
		public float _revenueMultiplier = 1f;

		/// <summary>
		/// Runs no set-up, so Initialize must be called afterwards; AdsManager does this for
		/// AppLovin.
		/// </summary>
		public AdNetwork() {
		}

		public AdNetwork(NetworkParams[] parameters) {
			this.Initialize(parameters);
		}

		public void Initialize(NetworkParams[] parameters) {
			// Ad types not in the switch are ignored, and a type listed twice runs its Init twice.
			foreach (NetworkParams p in parameters) {
				switch (p.adType) {
					case "tracking":
						this.InitTracking(p.parameters);
						break;
					case "image":
						this.InitImage(p.parameters);
						break;
					case "video":
						this.InitVideo(p.parameters);
						break;
					case "banner":
						this.InitBanner(p.parameters);
						break;
				}
			}
		}

		virtual public void InitTracking(string[] parameters) {
		}

		virtual public void InitImage(string[] parameters) {
		}

		virtual public void InitVideo(string[] parameters) {
		}

		virtual public void InitBanner(string[] parameters) {
		}

		virtual public bool IsAdAvailable(string placeId, string adType, bool incrementRuns = false) {
			return false;
		}

		virtual public bool PlayAd(string placeId, string adType, Dictionary<string, string> parameters = null) {
			return false;
		}

		virtual public void CancelBanner() {
		}

		virtual public void UpdateBanner() {
		}

		virtual public void ActivateApp() {
		}

		virtual public bool TrackPurchase(string productId, float revenue, string currencyCode) {
			return false;
		}

		virtual public string LogsColor() {
			return "cyan";
		}

		protected void DebugLog(string text) {
			// Example output: "<color=cyan>TypeName: text</color>", with the subclass's own colour
			// when it overrides LogsColor.
			Debug.Log("<color=" + this.LogsColor() + ">" + this.GetType().Name + ": " + text + "</color>");
		}

		protected void AdFinished(string placeId) {
			AdsManager.Instance.AdFinished(this, placeId);
		}

		protected void RewardsReceived(string placeId) {
			AdsManager.Instance.RewardsReceived(this, placeId);
		}

		protected void AdBannerShown(int position) {
			AdsManager.Instance.BannerShown(this, position);
		}

		protected void AdBannerHidden() {
			AdsManager.Instance.BannerHidden(this);
		}
	}
}
