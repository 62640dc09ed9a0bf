/*
 * Runs a free-chest popup. When it is enabled it resets the panel and chooses which open button to
 * show, based on the pending free-gift count and whether the internet is reachable. Opening the
 * chest, either directly or after a native video callback, starts a coroutine that tints and
 * shakes the chest, bursts it into a flash and then awards a prize. The prize follows a repeating
 * schedule read from remote settings: the value 2 tries to grant a random still-locked coin-priced
 * gun skin, and any other result falls back to a random coin amount. giftState carries that
 * outcome to ClaimGift, and each award zeroes the free-gift counter and asks the start canvas to
 * start a new free chest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ChestFreeOpener : MonoBehaviour {
    [SerializeField] private StartCanvasController startCanvasController;
    [SerializeField] Guns guns;


    [SerializeField] MeshFilter gunMF;
    [SerializeField] Image chestShadowImg, chestImg, gunImg, flashImg, closerImg;
    [SerializeField] Button closerBtn;
    [SerializeField] RectTransform pattern;
    [SerializeField] Text nameText, chestTimeText, giftCoinsText;
    [SerializeField] GameObject chestTimeNodeGO, videoOpenBtnGO, noVideoOpenBtnGO, openBtnGO, claimBtnGO, giftCoinsGO;
    [SerializeField] Button closeBtn;
    [SerializeField] GameObject sharingAddGO;
    [SerializeField] Material gunChestMat;
    [SerializeField]
    private Color normalCloserColor;
    /// <summary>
    /// giftState is 0 before any prize, 1 after a skin is granted and 2 after coins are awarded;
    /// coinsAmmount holds the last coin award that ClaimGift passes on.
    /// </summary>
    int giftState, coinsAmmount;
    string gunString;

    private DataManager dm;

    /// <summary>
    /// The data manager is cached here so that OnEnable, which runs right after Awake on first
    /// activation, already has it.
    /// </summary>
    private void Awake()
    {
        dm = DataManager.instance;
    }

    /// <summary>
    /// ResetNode disables the backdrop button, so it is re-enabled afterwards to keep the closed
    /// popup dismissible.
    /// </summary>
    void OnEnable() {
        dm.screenState = DataManager.ScreenState.Menu;
        dm.popupOpened = true;

        ResetNode();
        closerBtn.interactable = true;
        closerImg.color = normalCloserColor;
        AudioController.instance.PlayPopUpUp();
    }

    void OnDisable() {
        AudioController.instance.PlayPopUpDown();
    }

    /// <summary>
    /// Sets up an ad-only view with a non-dismissible black backdrop. It must run after OnEnable,
    /// because ResetNode would overwrite these states.
    /// </summary>
    public void OpenAsAd() {
        closerImg.color = Color.black;
        chestTimeNodeGO.SetActive(false);
        closerBtn.interactable = false;
        closeBtn.interactable = true;
        closeBtn.gameObject.SetActive(true);
        videoOpenBtnGO.SetActive(true);
        noVideoOpenBtnGO.SetActive(false);
    }

    /// <summary>
    /// Reveals the close button after a fixed three-second delay.
    /// </summary>
    IEnumerator CloseAppear() {
        yield return new WaitForSeconds(3f);
        closeBtn.gameObject.SetActive(true);
        closeBtn.interactable = true;
    }

    /// <summary>
    /// Tweens are killed before colours and transforms are reset, so a half-finished open animation
    /// cannot overwrite the reset values on the following frames.
    /// </summary>
    void ResetNode() {
        giftState = 0;
        closerBtn.interactable = false;
        nameText.text = "免费箱子";
        pattern.sizeDelta = new Vector2(768, 112);
        giftCoinsGO.SetActive(false);
        gunImg.gameObject.SetActive(false);
        closeBtn.gameObject.SetActive(true);
        closeBtn.interactable = true;
        flashImg.gameObject.SetActive(false);
        chestShadowImg.gameObject.SetActive(true);
        flashImg.color = Color.white;
        chestImg.DOKill();
        chestShadowImg.DOKill();
        chestShadowImg.transform.DOKill();
        chestShadowImg.transform.localScale = Vector3.one;
        chestShadowImg.transform.eulerAngles = Vector3.zero;
        chestShadowImg.color = Color.black;
        chestImg.color = Color.black;
        claimBtnGO.SetActive(false);

        // If a free gift is pending, only the open button shows. Otherwise the countdown shows,
        // together with the video button when online or the no-video button when offline.
        if (DataManager.instance.giftFree > 0) {
            chestTimeNodeGO.SetActive(false);
            videoOpenBtnGO.SetActive(false);
            openBtnGO.SetActive(true);
            noVideoOpenBtnGO.SetActive(false);
        } else {
            chestTimeNodeGO.SetActive(true);
            openBtnGO.SetActive(false);
            if (DataManager.instance.IsInternetAvailable()) {
                videoOpenBtnGO.SetActive(true);
                noVideoOpenBtnGO.SetActive(false);
            } else {
                videoOpenBtnGO.SetActive(false);
                noVideoOpenBtnGO.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The stored phone preference picks the ad kind for the native call. The panel is then reset
    /// and the opening animation starts.
    /// </summary>
    public void OpenChest() {
        string adType;
        if (PlayerPrefs.GetString("PHONE") == "XIAOMI")
            adType = "interstitial";
        else
            adType = "native";
        using (AndroidJavaObject androidClass = new AndroidJavaClass("edu.Ka")) androidClass.CallStatic("showKds", adType, 14);
        ResetNode();
        StartCoroutine(OpenChestRoutine());
    }

    /// <summary>
    /// ONLINE shows a toast and AD requests a native video. The video request passes this
    /// GameObject's name, the callback method name and the tag that TelvotecWatchVideo checks. Any
    /// other GAMETYPE does nothing.
    /// </summary>
    public void WatchVideo() {
        if (PlayerPrefs.GetString("GAMETYPE") == "ONLINE") {
            using (AndroidJavaObject androidClass = new AndroidJavaClass("edu.Ka")) androidClass.CallStatic("toast", "暂未开启广告");
        } else if (PlayerPrefs.GetString("GAMETYPE") == "AD") {
            using (AndroidJavaObject androidClass = new AndroidJavaClass("edu.Ka")) androidClass.CallStatic("showKds", "video", 12, name + ",TelvotecWatchVideo,telvotecChest");
        }
    }

    /// <summary>
    /// Timeline: 2 s of shrink and shake, then a 0.2 s grow-out. After 0.05 s of the grow-out the
    /// shadow is swapped for the flash and the prize appears. The flash fades over 1 s starting 0.3
    /// s later, while the 5 s colour tweens are still running.
    /// </summary>
    IEnumerator OpenChestRoutine() {
        AudioController.instance.PlayChestOpen();
        closeBtn.interactable = true;
        closerBtn.interactable = true;
        videoOpenBtnGO.SetActive(false);
        openBtnGO.SetActive(false);
        claimBtnGO.SetActive(false);
        noVideoOpenBtnGO.SetActive(false);
        chestTimeNodeGO.SetActive(false);

        chestImg.DOColor(Color.white, 5f);
        chestShadowImg.DOColor(Color.white, 5f);
        chestShadowImg.transform.DOScale(0.7f, 2.0f);
        // Arguments: duration 2 s, strength 30°, vibrato 10, randomness 30, with fade-out.
        chestShadowImg.transform.DOShakeRotation(2, 30f, 10, 30f, true);

        yield return new WaitForSeconds(2f);

        chestShadowImg.transform.DOScale(2.0f, 0.2f).SetEase(Ease.OutSine);

        yield return new WaitForSeconds(0.05f);

        flashImg.gameObject.SetActive(true);
        chestShadowImg.gameObject.SetActive(false);
        AppearGift();

        yield return new WaitForSeconds(0.3f);
        flashImg.DOColor(new Color(1, 1, 1, 0), 1.0f);
        yield return 0;
    }

    public void UpdateTime(string time) {
        chestTimeText.text = time;
    }

    /// <summary>
    /// A prize still waiting to be claimed is claimed first, so switching to the open button does
    /// not lose it.
    /// </summary>
    public void GiftReady() {
        if (claimBtnGO.activeInHierarchy) ClaimGift();
        videoOpenBtnGO.SetActive(false);
        openBtnGO.SetActive(true);
        claimBtnGO.SetActive(false);
        chestTimeNodeGO.SetActive(false);
    }
    
    public void ClaimGift() {
        // The flag is true only when coins were the reward (giftState 2).
        startCanvasController.GetGift(claimBtnGO.transform, giftState == 2, coinsAmmount);
    }

    void AppearGift() {
        nameText.text = "奖励";
        pattern.sizeDelta = new Vector2(898f, 112f);
        closeBtn.gameObject.SetActive(false);
        claimBtnGO.SetActive(true);
        // The schedule index wraps around. For example, with three entries, counts 0, 1, 2, 3 pick
        // entries 0, 1, 2, 0.
        int prizeCount = RSettings.GetIntArray("Free_CHEST").Length;
        int prize = RSettings.GetIntArray("Free_CHEST")[DataManager.instance.freeChestCount % prizeCount];
        DataManager.instance.freeChestCount++;
        if (prize == 2) {
            List<string> coinSkins =  new List<string>();
            // Collects "gun-skin" index pairs for skins whose remote description contains "coins"
            // and whose stored state is 0.
            for (int i = 0; i < guns.guns.Length; i++)
            {
                int gunIndex = guns.guns[i].globalIndex;
                string[] skinsInfo = RSettings.GetString($"{guns.guns[i].name}_SKINS").Split(',');
                for (int j = 0; j < guns.guns[i].skins.Length; j++)
                    if (skinsInfo[j].Contains("coins") && DataManager.instance.GetGunSkin(gunIndex, j) == 0)
                        coinSkins.Add($"{i}-{j}");
            }
            if (coinSkins.Count > 0) {
                giftState = 1;
                // The integer Random.Range excludes its upper bound, so idx stays within
                // 0..Count-1.
                int idx = UnityEngine.Random.Range(0, coinSkins.Count);
                int gun = int.Parse(coinSkins[idx].Split('-')[0]);
                int skin = int.Parse(coinSkins[idx].Split('-')[1]);
                Debug.Log($"{guns.guns[gun].name}_{guns.guns[gun].skins[skin].index}");
                gunMF.mesh = guns.guns[gun].mesh;
                gunChestMat.mainTexture = guns.guns[gun].skins[skin].skin;
                gunChestMat.SetTexture("_ToonMask", guns.guns[gun].materialMask);
                sharingAddGO.gameObject.SetActive(false);
                gunImg.gameObject.SetActive(true);
                gunMF.transform.eulerAngles = Vector3.zero;
                // 1825° is five full turns plus 25°, spun over 4 s with an elastic ease-out.
                gunMF.transform.DORotate(new Vector3(0, 1825f, 0), 4f, RotateMode.LocalAxisAdd).SetEase(Ease.OutElastic, 1f, 1f);
                // The material's _Fade goes from 1 to 0 over the same 4 s as the spin.
                gunChestMat.SetFloat("_Fade", 1);
                gunChestMat.DOFloat(0, "_Fade", 4f);
                // Stores state 1 for the skin, queues a notification and records the gun as the
                // last one opened.
                DataManager.instance.SetGunSkin(gun, skin, 1);
                AddToNotif(gun, skin);
                DataManager.instance.tempGunOpen = gun;
            }
        }
        // Coins are the fallback whenever the schedule value is not 2 or no locked coin skin
        // remains.
        if (giftState == 0) {
            // Picks one entry uniformly from the FreeGiftAmmount array and adds it to the balance.
            coinsAmmount = RSettings.GetIntArray("FreeGiftAmmount")[UnityEngine.Random.Range(0, RSettings.GetIntArray("FreeGiftAmmount").Length)];
            DataManager.instance.curCoins += coinsAmmount;
            giftState = 2;
            giftCoinsGO.SetActive(true);
            giftCoinsText.text = coinsAmmount.ToString();
        }

        // Consumes the pending free gift and asks the start canvas to begin the next one.
        DataManager.instance.giftFree = 0;
        startCanvasController.RunNewFreeLootBox();
    }

    /// <summary>
    /// Arrays are fixed-size, so the pair is appended by copying into an array one longer. The
    /// notification badge is then refreshed.
    /// </summary>
    void AddToNotif(int gunIndex, int skinIndex) {
        string[] notifs = DataManager.instance.gunsSkinsNotifs;
        string[] newNotifs = new string[notifs.Length + 1];
        for (int i = 0; i < notifs.Length; i++)
            newNotifs[i] = notifs[i];
        newNotifs[notifs.Length] = $"{gunIndex}-{skinIndex}";
        DataManager.instance.gunsSkinsNotifs = newNotifs;

        startCanvasController.UpdGunNotif();
    }

    /// <summary>
    /// With the expected tag, this starts the animation directly, without the ad call and reset
    /// that OpenChest performs. Any other string shows a toast.
    /// </summary>
    public void TelvotecOpenChest(string str) {
        if(str.Equals("telvotecChest"))
            StartCoroutine(OpenChestRoutine());
        else
            using (AndroidJavaObject androidClass = new AndroidJavaClass("edu.Ka")) androidClass.CallStatic("toast", "暂无广告");
    }

    /// <summary>
    /// On the success tag it widens the header and shows the close button, then goes through
    /// OpenChest, which shows an ad, resets the panel and animates.
    /// </summary>
    public void TelvotecWatchVideo(string str) {
        if (str.Equals("telvotecChest")) {
            Debug.Log("====>ChestFreeOpener.TelvotecWatchVideo观看视频成功222");
            pattern.sizeDelta = new Vector2(898f, 112f);
            closeBtn.gameObject.SetActive(true);
            OpenChest();
        }
        else
            using (AndroidJavaObject androidClass = new AndroidJavaClass("edu.Ka")) androidClass.CallStatic("toast", "暂无广告");
    }
}
