/*
 * Sends purchases and custom events to AppsFlyer once InitTracking has configured the SDK; both
 * tracking methods return false until then.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELBELIA {
	public class NetworkAppsFlyer : AdNetwork {
		public string _apiKey;
		public string _appId;

		bool analytics_configured = false;
		
		public NetworkAppsFlyer(NetworkParams[] parameters) : base(parameters) {
		}
		
		override public void InitTracking(string[] parameters) {
			if(analytics_configured) return;
			
			// Needs at least the api key and the app id. With fewer parameters nothing is
			// configured and later tracking returns false. An optional third parameter sets the
			// revenue multiplier.
			if(parameters.Length >= 2) {
				this._apiKey = parameters[0];
				this._appId = parameters[1];
				
				if(parameters.Length > 2)
					this._revenueMultiplier = float.Parse(parameters[2], System.Globalization.CultureInfo.InvariantCulture);
				
				this.DebugLog("Init Tracking with api key: " + this._apiKey + ", app id: " + this._appId+", revenue multiplier: " + this._revenueMultiplier);
							
				AppsFlyer.setAppsFlyerKey(this._apiKey);
				AppsFlyer.setAppID(this._appId);
				AppsFlyer.setIsDebug (enableTestMode);
				
				AppsFlyer.init (this._apiKey);
				
				analytics_configured = true;
			}
		}

		override public bool TrackPurchase(string productId, float revenue, string currencyCode) {
			if(!analytics_configured) return false;
			
			this.DebugLog("Track purchase: " + productId + ", revenue: " + revenue+" "+currencyCode);
			
			Dictionary<string, string> eventValue = new Dictionary<string, string>();
			eventValue.Add("af_currency", currencyCode);
			// Revenue is scaled and formatted in invariant culture, e.g. 10 with multiplier 0.5 is
			// sent as "5".
			eventValue.Add("af_revenue", (revenue * this._revenueMultiplier).ToString(System.Globalization.CultureInfo.InvariantCulture));
			eventValue.Add("af_quantity", "1");
			
			AppsFlyer.trackRichEvent("af_purchase", eventValue);

			return true;
		}

		virtual public bool TrackEvent(string eventKey, Dictionary<string, object> dic = null) {
			if(!analytics_configured) return false;
			
			this.DebugLog("Track event: " + eventKey);
			
			// Event names get an af_ prefix. Without values the event is sent with "0"; otherwise
			// each value is converted with ToString, so a null value throws.
			if(dic == null) {
				AppsFlyer.trackEvent ("af_"+eventKey, "0");
			} else {
				Dictionary<string, string> eventValue = new Dictionary<string, string>();
				foreach(KeyValuePair<string, object> entry in dic) {
					eventValue.Add(entry.Key, entry.Value.ToString());
				}

				AppsFlyer.trackRichEvent("af_"+eventKey, eventValue);
			}
			
			return true;
		}
	}
}
