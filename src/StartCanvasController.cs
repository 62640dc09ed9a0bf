/*
 * Drives the menu scene: Start sets the menu state, pays a won level's coins once, refreshes the
 * coins label and guns badge, and starts a once-a-second free chest check. Screens switch by
 * activating their objects, and coin changes animate the label from an old total to dm.curCoins.
 * DataManager's static events reach it only while enabled.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ELBELIA.TimeManagerSingleton;

// The menu: its screens, the coins label, the guns button's badge and the free gift's timer.
public class StartCanvasController : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake, so DataManager.instance must already be set when this menu wakes.
    /// </summary>
    private DataManager dm;

    [SerializeField] GameObject startScreenGO;
    [SerializeField] GameObject shopScreenGO;
    [SerializeField] GameObject chestScreenGO;
    [SerializeField] GameObject coinsScreenGO;
    [SerializeField] GameObject membershipScreenGO;
    [SerializeField] ChestFreeOpener chestFreeOpener;
    [SerializeField] GunUIController gunUIController;
    [SerializeField] UIAnimController startAnim;
    [SerializeField] Text coinsText;
    [SerializeField] GameObject gunsNotifGO;
    [SerializeField] float coinsCountTime = 0.5f;

    void Awake()
    {
        dm = DataManager.instance;
    }

    void OnEnable()
    {
        DataManager.OnCoinsChanged += UpdateCoins;
        DataManager.MembershipNodeRequest += ShowMembership;
        DataManager.OnSubscriptionChecked += GetMemberCoins;
    }

    void OnDisable()
    {
        DataManager.OnCoinsChanged -= UpdateCoins;
        DataManager.MembershipNodeRequest -= ShowMembership;
        DataManager.OnSubscriptionChecked -= GetMemberCoins;
    }

    void Start()
    {
        dm.screenState = DataManager.ScreenState.Menu;
        if (dm.toHomeFromGame)
        {
            // Cleared first so a later menu load does not pay the same level again.
            dm.toHomeFromGame = false;
            if (dm.gameWin)
            {
                dm.curCoins += dm.levelCoins;
            }
        }

        UpdateCoins();
        UpdGunNotif();
        StartCoroutine(FreeGiftTimer());
    }

    IEnumerator FreeGiftTimer()
    {
        while (true)
        {
            CheckFreeGift();
            // Real-time wait, so the check keeps its one-second pace when Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(1f);
        }
    }

    // While the gift is not free: the time left on the chest, and the chest made free once it has passed.
    void CheckFreeGift()
    {
        TimeManager tm = Singleton<TimeManager>.Instance;
        if (dm.giftFree > 0 || !tm.HasKey(DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME))
        {
            return;
        }

        int timeFire = tm.FireTimeWithTimeInterval(DefaultSettings.giftFreeTime, DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME);
        if (timeFire > 0)
        {
            // Seconds left shown as hours:minutes:seconds, for example 3725 gives 01:02:05.
            chestFreeOpener.UpdateTime(string.Format("{0:00}:{1:00}:{2:00}", timeFire / 3600, timeFire / 60 % 60, timeFire % 60));
        }
        else
        {
            tm.RemoveKey(DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME);
            // With the key removed and giftFree set, later checks return at once until the chest
            // timer is restarted.
            dm.giftFree = 1;
            chestFreeOpener.GiftReady();
        }
    }

    public void RunNewFreeLootBox()
    {
        Singleton<TimeManager>.Instance.ResetTimeStampForKey(DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME, 0);
        // Checked at once so the chest shows the new time without waiting a second; dm.giftFree
        // must already be 0 or the check returns early.
        CheckFreeGift();
    }

    // The chest's gift claimed: coins counted up on the menu, or the shop opened at the new skin's gun.
    public void GetGift(Transform from, bool coins, int amount)
    {
        if (coins)
        {
            BackToMain();
            // Counts up from curCoins minus amount, so the gift must already be in dm.curCoins.
            StartCoroutine(CountCoins(dm.curCoins - amount, dm.curCoins));
        }
        else
        {
            chestScreenGO.SetActive(false);
            OpenShop();
        }
    }

    // The member's daily bonus: counted up on the menu, and paid once.
    void GetMemberCoins()
    {
        int amount = dm.memberCoins;
        // Zeroed before paying so a repeated subscription check adds nothing more.
        dm.memberCoins = 0;
        dm.curCoins += amount;
        StartCoroutine(CountCoins(dm.curCoins - amount, dm.curCoins));
    }

    public void SkinBought(int cost)
    {
        // Counts down from the total before the purchase, so cost must already be taken from
        // dm.curCoins.
        StartCoroutine(CountCoins(dm.curCoins + cost, dm.curCoins));
    }

    IEnumerator CountCoins(int from, int to)
    {
        for (float t = 0f; t < coinsCountTime; t += Time.deltaTime)
        {
            // Linear count: from 100 to 150 over 0.5 s shows 125 at t = 0.25; the final
            // UpdateCoins sets the exact total the loop stops short of.
            coinsText.text = (from + (int)((to - from) * t / coinsCountTime)).ToString();
            yield return null;
        }
        UpdateCoins();
    }

    void UpdateCoins()
    {
        coinsText.text = dm.curCoins.ToString();
    }

    public void UpdGunNotif()
    {
        gunsNotifGO.SetActive(Array.Exists(dm.gunsSkinsNotifs, s => !string.IsNullOrEmpty(s)));
    }

    public void SwitchGuns()
    {
        gunUIController.UpdGuns();
        UpdGunNotif();
    }

    public void UpdateGun(int gunIndex)
    {
        gunUIController.SwitchGun(gunIndex);
    }

    void ShowMembership()
    {
        membershipScreenGO.SetActive(true);
    }

    public void OpenShop()
    {
        startScreenGO.SetActive(false);
        shopScreenGO.SetActive(true);
    }

    public void OpenChest()
    {
        chestScreenGO.SetActive(true);
    }

    public void OpenCoins()
    {
        coinsScreenGO.SetActive(true);
    }

    public void BackToMain()
    {
        // Read before the start screen is activated, so the Start animation plays only when coming
        // back from a screen that hid it.
        bool startHidden = !startScreenGO.activeSelf;
        shopScreenGO.SetActive(false);
        chestScreenGO.SetActive(false);
        coinsScreenGO.SetActive(false);
        startScreenGO.SetActive(true);
        dm.popupOpened = false;
        dm.tempGunOpen = -1;
        UpdGunNotif();
        if (startHidden)
        {
            startAnim.PlayTag(UIAnimController.AnimNodeTag.Start);
        }
    }

    public void Play()
    {
        AudioController.instance.PlayPlayBtn();
        SceneManager.LoadScene(2);
    }
}
