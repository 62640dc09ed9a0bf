/*
 * In-game HUD reached through the static instance: labels for coins and bullets, star icons, the
 * hand tutorial, a fading dark overlay, and the coins and membership screens opened by DataManager
 * and ContinueController events.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIGameController : MonoBehaviour {
    public static UIGameController instance;

    [SerializeField] Text coinsText;
    [SerializeField] Text bulletsText;
    [SerializeField] GameObject[] stars;
    [SerializeField] GameObject handTutor;
    [SerializeField] Image closer;
    [SerializeField] Color closerColor = new Color(0, 0, 0, 0.7f);
    [SerializeField] UIPopUpScript coinsScreen;
    [SerializeField] GameObject membershipScreenGO;
    [SerializeField] ContinueController cc;

    void Awake() {
        // Set in Awake so other scripts can reach it from their Start.
        instance = this;
    }

    void OnEnable() {
        DataManager.OnCoinsChanged += UpdateCoins;
        DataManager.MembershipNodeRequest += ShowMembership;
        ContinueController.ContinueOpenShop += OpenCoins;
    }

    void OnDisable() {
        DataManager.OnCoinsChanged -= UpdateCoins;
        DataManager.MembershipNodeRequest -= ShowMembership;
        ContinueController.ContinueOpenShop -= OpenCoins;
    }

    void UpdateCoins() {
        UpdateCoinsLabel(DataManager.instance.curCoins);
    }

    void ShowMembership() {
        membershipScreenGO.SetActive(true);
    }

    // Too few coins to revive: the coins screen, and on its closing the continue popup's countdown again.
    void OpenCoins() {
        coinsScreen.gameObject.SetActive(true);
    }

    public void CloseCoins() {
        coinsScreen.CloseNode();
        cc.AppearAfterShop();
    }

    public void UpdateCoinsLabel(int coins) {
        coinsText.text = coins.ToString();
    }

    public void UpdateBulletsLabel(string bullets) {
        bulletsText.text = bullets;
    }

    public void UpdateStar(int index) {
        // Only turns the icon at index on; index must lie within stars.
        stars[index].SetActive(true);
    }

    public void AppearHandTutor() {
        handTutor.SetActive(true);
    }

    public void RemoveTutor() {
        handTutor.SetActive(false);
    }

    public void CloserAppear(float delay) {
        closer.DOKill();
        closer.gameObject.SetActive(true);
        // Restarted from alpha 0 after DOKill, so a second call replays the fade instead of
        // stacking tweens.
        closer.color = new Color(closerColor.r, closerColor.g, closerColor.b, 0);
        // Fades to closerColor in 0.3 s after delay; with delay 1 it is fully dark 1.3 s after the
        // call.
        closer.DOColor(closerColor, 0.3f).SetDelay(delay);
    }

    public void CloserDisappear() {
        // Kills a pending fade so it cannot keep running on the hidden image.
        closer.DOKill();
        closer.gameObject.SetActive(false);
    }
}
