/*
 * Runs the revive offer panel shown when a run ends. It slides the panel in and counts down five
 * seconds on a fill image, and the player can pay coins, watch a rewarded ad or decline. Outcomes
 * go out only through static events, so listeners decide whether to revive, close, restart or open
 * the shop. Appear shows the panel once per instance, and a second call closes it at once.
 * TimeIsUP blocks Buy and WatchAD once the countdown has ended.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ContinueController : MonoBehaviour {

	DataManager dm;

	[SerializeField] RectTransform rt;
	[SerializeField] Text continueCostText;
	[SerializeField] Text continueCostBigText;
	[SerializeField] Image closerImage;
	[SerializeField] Image glitchImage;

	[SerializeField] RectTransform buyBtnRT;
	[SerializeField] RectTransform buyBigBtnRT;
	[SerializeField] RectTransform watchBtnRT;
	[SerializeField] RectTransform noBtnRT;

	[SerializeField] GameObject coinsGO;
	[SerializeField] GameObject starsGO;

	/// <summary>
	/// Set when the countdown runs out or the player declines. While it is true, Buy and WatchAD do
	/// nothing.
	/// </summary>
	private bool TimeIsUP = false;

	public static event Action ContinueRestart;
	public static event Action ContinueClosed;
	public static event Action<bool> ContinueRevive;
	public static event Action ContinueOpenShop;

	/// <summary>
	/// Counts Appear calls and is never reset here, so only the first call shows the panel.
	/// </summary>
	int curCount = 0;

	void Start () {

		dm = DataManager.instance;
		continueCostText.text = "" + RSettings.GetInt("ReviveCost");
		continueCostBigText.text = "" + RSettings.GetInt("ReviveCost");

		closerImage.fillAmount = 1;

		// With no internet or no ready rewarded ad, the watch button is hidden. The big buy button
		// replaces the small one, and the decline button moves to where the small buy button sat.
		if (dm.IsInternetAvailable() && ELBELIA.AdsManager.Instance.IsRewardedAdAvailable(null)) {
			
			buyBigBtnRT.gameObject.SetActive (false);
			buyBtnRT.gameObject.SetActive (true);

		} else {
			
			watchBtnRT.gameObject.SetActive (false);
			buyBigBtnRT.gameObject.SetActive (true);
			buyBtnRT.gameObject.SetActive (false);
			noBtnRT.position = buyBtnRT.position;
		}

	}


	/// <summary>
	/// The coins argument is unused. Returns false, after raising ContinueClosed, when the offer
	/// has already been shown.
	/// </summary>
	public bool Appear(int coins) {
		
		dm.reviveOpened = true;

		curCount++;

		if (curCount > 1) {
			
			Close ();
			return false;
		}

		TimeIsUP = false;
		AppearAndClose ();
		return true;
	}

	/// <summary>
	/// Shows the panel again without the one-shot check and restarts the full countdown.
	/// </summary>
	public bool AppearAfterShop() {

		TimeIsUP = false;
		AppearAndClose ();
		return true;
	}

	private void AppearAndClose() {
		
		rt.DOAnchorPos (Vector2.zero, 0.5f).SetEase (Ease.OutBack).OnComplete (DoColorCloser);
		coinsGO.SetActive (true);
		starsGO.SetActive (false);
		closerImage.fillAmount = 1;
		// The countdown starts after the 0.5 s slide-in. If nothing kills this tween, its
		// completion declines the offer automatically.
		closerImage.DOFillAmount (0f, 5f).SetEase(Ease.Linear).SetDelay(0.5f).OnComplete(DisappearAndClose);
	}

	private void DisappearAndClose() {
		
		TimeIsUP = true;
		dm.LogEventWithParams (LogKeys.ContinueComplete, "NoCONTINUE");

		rt.DOAnchorPos (new Vector2(-2500,0), 0.5f);
		coinsGO.SetActive (false);
		starsGO.SetActive (true);
		Close ();
	}

	private void Close() {
		
		dm.reviveOpened = false;
		// Killing the fill tween cancels the pending automatic decline.
		closerImage.DOKill ();
		if (ContinueClosed != null) ContinueClosed ();
	}

	public void ClosePressed() {

		string adType;
		// The stored PHONE preference selects which ad format the native call requests.
		if (PlayerPrefs.GetString ("PHONE") == "XIAOMI") {
			adType = "interstitial";
		} else {
			adType = "native";
		}

		using (AndroidJavaClass androidClass = new AndroidJavaClass ("edu.Ka")) androidClass.CallStatic ("showKds", adType, 13);
		DisappearAndClose ();
	}

	public void Buy() {

		if (TimeIsUP == false) {
			
			// With too few coins, the countdown is stopped and reset to full, and the shop is
			// requested. AppearAfterShop restarts the timer later.
			if (dm.curCoins >= RSettings.GetInt ("ReviveCost")) {
				
				dm.LogEventWithParams (LogKeys.ContinueComplete, "COINS");
				closerImage.DOKill ();

				rt.DOAnchorPos (new Vector2 (-2500, 0), 0.5f);
				coinsGO.SetActive (false);
				starsGO.SetActive (true);

				if (ContinueRevive != null) ContinueRevive (true);
			} else {
				
				closerImage.DOKill ();
				closerImage.fillAmount = 1;

				if (ContinueOpenShop != null) ContinueOpenShop ();

			}
		}

	}

	public void WatchAD() {

		if (TimeIsUP == false) {

			if (dm.IsInternetAvailable() && ELBELIA.AdsManager.Instance.IsRewardedAdAvailable(null)) {

				ELBELIA.AdsManager.Instance.StartRewardedAd(WatchRewardADFinishedAction);
				// Stops the countdown so it cannot decline the offer while the ad plays.
				closerImage.DOKill ();

			} else {

				watchBtnRT.gameObject.SetActive (false);
				buyBigBtnRT.gameObject.SetActive (true);
				buyBtnRT.gameObject.SetActive (false);
				noBtnRT.position = buyBtnRT.position;

				// Counts as a failed view, which shows the panel again with a fresh countdown.
				WatchRewardADFinished (false);
			}
		}
	}

	private void WatchRewardADFinishedAction(string adPlace, bool rewardReceived) {
		WatchRewardADFinished (rewardReceived);
	}

	private void WatchRewardADFinished(bool result) {
		
		if (result) {
			
			dm.LogEventWithParams (LogKeys.WatchedVideo, "REVIVE");
			dm.LogEventWithParams (LogKeys.ContinueComplete, "VIDEO");
			rt.DOAnchorPos (new Vector2 (-2500, 0), 0.5f);
			coinsGO.SetActive (false);
			starsGO.SetActive (true);
			// ContinueRevive tells the two paths apart: true for a coin purchase, false for an ad
			// reward.
			if (ContinueRevive != null) ContinueRevive (false);

		} else {
			
			AppearAfterShop ();
		}

	}

	public void HomePressed() {
		closerImage.DOKill ();
		StartCoroutine (Disappear (1));
	}

	public void RestartPressed() {
		
		closerImage.DOKill ();
		StartCoroutine (Disappear (2));
	}

	/// <summary>
	/// After the 0.5 s slide-out, s picks the event: 1 raises ContinueClosed, and any other value
	/// raises ContinueRestart.
	/// </summary>
	IEnumerator Disappear(int s) {

		rt.DOAnchorPos (new Vector2(-2500,0), 0.5f);
		coinsGO.SetActive (false);
		starsGO.SetActive (true);
		yield return new WaitForSeconds (0.5f);

		dm.LogEventWithParams (LogKeys.ContinueComplete, "NoCONTINUE");

		if (s == 1) {
			if (ContinueClosed != null) ContinueClosed ();
		} else {
			if (ContinueRestart != null) ContinueRestart ();
		}
	}

	void DoColorCloser() {
		glitchImage.DOColor (Color.white, 0.5f);
	}

}
