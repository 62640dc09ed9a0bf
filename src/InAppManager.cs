using System;
using UnityEngine;

// Billing: there is no store here, so nothing is ever bought; the subscription is what its stored expiration says.
public class InAppManager : MonoBehaviour {
	public static InAppManager instance;

	public static event Action OnNeedToHideScreen;
	public static event Action OnNeedToUnHideScreen;
	public static event Action OnBoughtAds;
	public static event Action OnBoughtSubscr;
	public static event Action OnInAppReady;

	void Awake() {
		instance = this;
	}

	void Start() {
		Log.White ("InApp: billing ready, no purchases");
		if (OnInAppReady != null) {
			OnInAppReady ();
		}
	}

	public void CheckSubscriptionValidity(bool verbose) {
		DataManager dm = DataManager.instance;
		dm.subscriptionActive = dm.SubscriptionExpirationUTCTime > DateTime.UtcNow;
		if (verbose) {
			Log.White ("InApp: subscription " + (dm.subscriptionActive ? "active until " + dm.SubscriptionExpirationUTCTime : "not active"));
		}
	}
}
