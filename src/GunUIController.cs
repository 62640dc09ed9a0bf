/*
 * Drives the gun-skin shop screen: it shows one gun's skin slots with lock styles, previews a
 * tapped skin on the gun's UI material, and offers the right action for it. The actions are buy
 * with coins, watch an ad, open a chest, open a profile link, or equip. SwitchGun builds the slot
 * row from a comma-separated remote config string and then calls TouchedSkin, which picks the
 * action buttons. BuySkin, SubscribeSkin, the video callback and OpenSkin all record ownership
 * through DataManager and then equip via SwitchSkin. touchedIndexes and curTouchGunIndex carry the
 * previewed gun and skin between these calls.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class GunUIController : MonoBehaviour
{
    //Gun settings
    private DataManager dm;
    /// <summary>
    /// Each gun entry supplies a preview material (gunMatUI), an equip material (gunMat), its
    /// skins, a bullet count and a globalIndex used for the config key.
    /// </summary>
    [SerializeField]
    Guns guns;

    /// <summary>
    /// The arrays from here to skinsBtnIconImg are parallel and indexed by skin slot, so slot i of
    /// each array must belong to the same button.
    /// </summary>
    [SerializeField] GameObject[] skinsBtn;
    [SerializeField] Image[] skinsBtnLocks;
    [SerializeField] Image[] skinsBtnLocksIcons;
    [SerializeField] Shadow[] skinsBtnLocksIconsShad;
    [SerializeField] GameObject[] notifBtnGO;
    [SerializeField] Image[] skinsBtnBgImg;
    [SerializeField] Image[] skinsBtnIconImg;
    [SerializeField] Sprite selectedSpr;
    [SerializeField] Sprite viewSpr;
    [SerializeField] Color skinsNormalColor;
    [SerializeField] Text gunBulletsText;
    [SerializeField] Text watchBtnText;
    [SerializeField] Text buyBtnText;
    [SerializeField] GameObject buyBtnGO;
    [SerializeField] GameObject watchBtnGO;
    [SerializeField] GameObject noWatchBtnGO;
    [SerializeField] GameObject selectBtnGO;
    [SerializeField] GameObject selectedBtnGO;
    [SerializeField] GameObject chestBtnGO;
    [SerializeField] GameObject subscribeBtnGO;
    [SerializeField] GameObject sharingBtnGO;
    [SerializeField] GameObject sharingAddGO;
    [SerializeField] ShopScreenShot screenShot;
    [SerializeField] StartCanvasController scc;
    [SerializeField] MeshFilter gunScreenshotMF;
    [SerializeField] Material gunScreenshotMat;

    [Space(10f)]
    [SerializeField] Color[] lockColorCoins;
    [SerializeField] Color[] lockColorChest;
    [SerializeField] Color[] lockColorInst;
    [SerializeField] Color[] lockColorVideo;
    [SerializeField] Sprite lockSprCoins;
    [SerializeField] Sprite lockSprChest;
    [SerializeField] Sprite lockSprInst;
    [SerializeField] Sprite lockSprVideo;
    [SerializeField] StartCanvasController _startCanvasController;
    /// <summary>
    /// Index of the gun whose skins are currently shown; most later calls read it instead of taking
    /// a gun parameter.
    /// </summary>
    private int curTouchGunIndex;
    /// <summary>
    /// Per-gun index of the skin last previewed, so returning to a gun re-shows that skin.
    /// </summary>
    private int[] touchedIndexes = new int[20];

    //Skin Buy
    private int curSkinCost;

    //Ad Skin
    private int videosNeed;

    //Inst Skin
    private string instagrammLink;

    void Start()
    {
    }

    void OnEnable()
    {
        // Fetched lazily here and again in SwitchGun, because either may run first.
        if (dm == null)
        {
            dm = DataManager.instance;
        }

        // Every preview material is reset to skin 0, then the equipped gun gets its equipped skin,
        // so previews from a previous visit don't linger.
        for (int i = 0; i < guns.guns.Length; i++)
        {
            guns.guns[i].gunMatUI.mainTexture = guns.guns[i].skins[0].skin;
        }

        guns.guns[dm.curGun].gunMatUI.mainTexture = guns.guns[dm.curGun].skins[dm.curSkin].skin;

        buyBtnGO.SetActive(false);
        watchBtnGO.SetActive(false);
        selectBtnGO.SetActive(false);
        selectedBtnGO.SetActive(true);
        chestBtnGO.SetActive(false);
        subscribeBtnGO.SetActive(false);
        noWatchBtnGO.SetActive(false);
        // Clears every remembered preview index back to slot 0.
        touchedIndexes = new int[20];

        // These subscriptions are paired with the removals in OnDisable, which prevents handlers
        // from piling up across repeated enables.
        InAppManager.OnBoughtSubscr += UpdAfterSub;
        MembershipScript.OnMembershipClosed += RestSkins;
    }

    void OnDisable()
    {
        InAppManager.OnBoughtSubscr -= UpdAfterSub;
        MembershipScript.OnMembershipClosed -= RestSkins;
    }

    /// <summary>
    /// Puts each gun's preview material back to the skin remembered for that gun in touchedIndexes.
    /// </summary>
    void RestSkins()
    {
        for (int i = 0; i < guns.guns.Length; i++)
        {
            guns.guns[i].gunMatUI.mainTexture = guns.guns[i].skins[touchedIndexes[i]].skin;
        }
    }

    void UpdAfterSub()
    {
        SwitchGun(curTouchGunIndex);
    }

    string GetGunString(int i)
    {
        // Reads a config string keyed by the gun name plus "_SKINS". Its comma-separated entries
        // line up with the skin slots, for example "chest,video_3,coins_500".
        return RSettings.GetString(guns.guns[i].name + "_SKINS");
    }

    //When i bought y skin i need update all uis
    public void UpdGuns()
    {
        SwitchGun(curTouchGunIndex);
    }

    //Update skins ui
    public void SwitchGun(int ind)
    {
        if (dm == null)
        {
            dm = DataManager.instance;
        }

        // The config is looked up through the gun's globalIndex, while ownership below uses the
        // local index ind and each skin's own index.
        string[] skins = GetGunString(guns.guns[ind].globalIndex).Split(',');

        for (int i = 0; i < skinsBtn.Length; i++)
        {
            if (i < guns.guns[ind].skins.Length)
            {
                // A count below 1 means locked; the matching config entry picks the lock's colors
                // and sprite.
                int skinCount = dm.GetGunSkin(ind, guns.guns[ind].skins[i].index);
                skinsBtn[i].SetActive(true);
                skinsBtnIconImg[i].sprite = guns.guns[ind].skins[i].icon;
                skinsBtnBgImg[i].color = Color.clear;
                if (skinCount < 1)
                {
                    if (skins[i].Contains("chest"))
                    {
                        skinsBtnLocks[i].color = lockColorChest[0];
                        skinsBtnLocksIcons[i].color = lockColorChest[1];
                        skinsBtnLocksIconsShad[i].effectColor = lockColorChest[2];

                        skinsBtnLocksIcons[i].sprite = lockSprChest;
                        skinsBtnLocksIcons[i].SetNativeSize();
                    }
                    else if (skins[i].Contains("video"))
                    {
                        skinsBtnLocks[i].color = lockColorVideo[0];
                        skinsBtnLocksIcons[i].color = lockColorVideo[1];
                        skinsBtnLocksIconsShad[i].effectColor = lockColorVideo[2];
                        skinsBtnLocksIcons[i].sprite = lockSprVideo;
                        skinsBtnLocksIcons[i].SetNativeSize();
                    }
                    else if (skins[i].Contains("coins"))
                    {
                        skinsBtnLocks[i].color = lockColorCoins[0];
                        skinsBtnLocksIcons[i].color = lockColorCoins[1];
                        skinsBtnLocksIconsShad[i].effectColor = lockColorCoins[2];
                        skinsBtnLocksIcons[i].sprite = lockSprCoins;
                        skinsBtnLocksIcons[i].SetNativeSize();
                    }
                    else if (skins[i].Contains("instagramm"))
                    {
                        skinsBtnLocks[i].color = lockColorInst[0];
                        skinsBtnLocksIcons[i].color = lockColorInst[1];
                        skinsBtnLocksIconsShad[i].effectColor = lockColorInst[2];
                        skinsBtnLocksIcons[i].sprite = lockSprInst;
                        skinsBtnLocksIcons[i].SetNativeSize();
                    }


                    skinsBtnLocks[i].gameObject.SetActive(true);
                }
                else
                {
                    skinsBtnLocks[i].gameObject.SetActive(false);
                }
            }
            else
            {
                skinsBtn[i].SetActive(false);
            }

        }

        // The equipped skin's slot is marked only when viewing the equipped gun. Its index also
        // becomes the remembered preview, so opening that gun previews what is worn.
        if (dm.curGun == ind)
        {
            skinsBtnBgImg[dm.curSkin].color = skinsNormalColor;
            skinsBtnBgImg[dm.curSkin].sprite = selectedSpr;
            touchedIndexes[ind] = dm.curSkin;
        }

        // This must be set before UpdateNotif and TouchedSkin, since both read curTouchGunIndex.
        curTouchGunIndex = ind;
        gunBulletsText.text = guns.guns[ind].bullets.ToString();

        UpdateNotif();
        TouchedSkin(touchedIndexes[curTouchGunIndex]);
    }

    //Click on skin btn
    public void TouchedSkin(int ind)
    {
        // The PHONE preference picks the ad type string. It is passed with the number 8 to the
        // Java class's static showKds method on every skin tap.
        string adType;
        if (PlayerPrefs.GetString("PHONE") == "XIAOMI")
        {
            adType = "interstitial";
        }
        else
        {
            adType = "native";
        }

        using AndroidJavaClass androidClass = new AndroidJavaClass("edu.Ka");
        androidClass.CallStatic("showKds", adType, 8);

        //If btn getig notif
        if (notifBtnGO[ind].activeSelf)
        {
            ClearNotif(curTouchGunIndex, ind);
        }

        // The flash plays only when the tapped skin differs from the one already previewed for
        // this gun.
        if (touchedIndexes[curTouchGunIndex] != ind)
        {
            FlashGun(curTouchGunIndex);
        }

        touchedIndexes[curTouchGunIndex] = ind;
        guns.guns[curTouchGunIndex].gunMatUI.SetTexture("_MainTex", guns.guns[curTouchGunIndex].skins[touchedIndexes[curTouchGunIndex]].skin);

        //Update Skins Color
        for (int i = 0; i < skinsBtn.Length; i++)
        {
            skinsBtnBgImg[i].color = Color.clear;
        }

        if (dm.curGun == curTouchGunIndex)
        {
            skinsBtnBgImg[dm.curSkin].color = skinsNormalColor;
            skinsBtnBgImg[dm.curSkin].sprite = selectedSpr;
        }
        skinsBtnBgImg[ind].color = skinsNormalColor;
        skinsBtnBgImg[ind].sprite = viewSpr;

        string[] skins = GetGunString(guns.guns[curTouchGunIndex].globalIndex).Split(',');
        int skinCount = dm.GetGunSkin(curTouchGunIndex, guns.guns[curTouchGunIndex].skins[ind].index);
        // Hidden by default; only the owned-skin branch below shows it.
        sharingBtnGO.SetActive(false);

        if (skinCount < 1)
        {
            if (skins[ind].Contains("chest"))
            {
                buyBtnGO.SetActive(false);
                watchBtnGO.SetActive(false);
                selectBtnGO.SetActive(false);
                selectedBtnGO.SetActive(false);
                chestBtnGO.SetActive(true);
                subscribeBtnGO.SetActive(false);
                noWatchBtnGO.SetActive(false);
            }
            else if (skins[ind].Contains("video"))
            {
                // The count parsed from "video_N" is added to skinCount. For "video_3" with
                // skinCount 0 this gives 3; with skinCount -3 it gives 0, which unlocks at once.
                videosNeed = int.Parse(skins[ind].Split('_')[1]) + skinCount;

                if (videosNeed <= 0)
                {
                    // OpenSkin equips and leaves the shop, so the return skips the button setup
                    // below.
                    OpenSkin();
                    return;
                }

                watchBtnText.text = "观看广告";
                buyBtnGO.SetActive(false);
                watchBtnGO.SetActive(true);
                selectBtnGO.SetActive(false);
                selectedBtnGO.SetActive(false);
                chestBtnGO.SetActive(false);
                subscribeBtnGO.SetActive(false);
                noWatchBtnGO.SetActive(false);
            }
            else if (skins[ind].Contains("coins"))
            {
                // "coins_500" splits on '_' into cost 500, which is shown on the buy button and
                // kept for BuySkin.
                curSkinCost = int.Parse(skins[ind].Split('_')[1]);
                buyBtnText.text = curSkinCost.ToString();
                buyBtnGO.SetActive(true);
                watchBtnGO.SetActive(false);
                selectBtnGO.SetActive(false);
                selectedBtnGO.SetActive(false);
                chestBtnGO.SetActive(false);
                noWatchBtnGO.SetActive(false);
                subscribeBtnGO.SetActive(false);
            }
            else if (skins[ind].Contains("instagramm"))
            {
                // The text after '_' is kept for SubscribeSkin to append to the profile URL.
                instagrammLink = skins[ind].Split('_')[1];

                buyBtnGO.SetActive(false);
                watchBtnGO.SetActive(false);
                selectBtnGO.SetActive(false);
                selectedBtnGO.SetActive(false);
                chestBtnGO.SetActive(false);
                noWatchBtnGO.SetActive(false);
                subscribeBtnGO.SetActive(true);
            }
        }
        else
        {
            sharingBtnGO.SetActive(true);
            // An owned skin shows "selected" only if it is both the equipped skin and on the
            // equipped gun; otherwise it offers "select".
            if (dm.curSkin == ind && dm.curGun == curTouchGunIndex)
            {
                buyBtnGO.SetActive(false);
                watchBtnGO.SetActive(false);
                selectBtnGO.SetActive(false);
                selectedBtnGO.SetActive(true);
                chestBtnGO.SetActive(false);
                noWatchBtnGO.SetActive(false);
                subscribeBtnGO.SetActive(false);
            }
            else
            {
                buyBtnGO.SetActive(false);
                watchBtnGO.SetActive(false);
                selectBtnGO.SetActive(true);
                selectedBtnGO.SetActive(false);
                chestBtnGO.SetActive(false);
                noWatchBtnGO.SetActive(false);
                subscribeBtnGO.SetActive(false);
            }
        }
    }

    //BG flash when select gun
    public void FlashGun(int index)
    {
        // Killing any running tween first lets repeated taps restart the fade from 1 instead of
        // fighting an earlier tween.
        guns.guns[index].gunMatUI.DOKill();
        guns.guns[index].gunMatUI.SetFloat("_Fade", 1f);
        guns.guns[index].gunMatUI.DOFloat(0f, "_Fade", 0.5f);
    }


    //Equip skin
    public void SwitchSkin()
    {
        // The texture goes onto gunMat, the material separate from the gunMatUI preview.
        guns.guns[curTouchGunIndex].gunMat.SetTexture("_MainTex", guns.guns[curTouchGunIndex].skins[touchedIndexes[curTouchGunIndex]].skin);

        dm.curGun = curTouchGunIndex;
        dm.curSkin = touchedIndexes[curTouchGunIndex];
        // The reset to 0 makes TouchedSkin see a changed index, unless curSkin is 0, so it flashes
        // the gun and writes curSkin back. For example, with curSkin 2 the value goes 2, then 0,
        // then 2 again with a flash.
        touchedIndexes[curTouchGunIndex] = 0;

        TouchedSkin(dm.curSkin);
    }

    //Buy skin for coins
    public void BuySkin()
    {
        Debug.Log("====>GunUIController.BuySkin");
        Debug.Log("====>BuySkin==curCoins:" + dm.curCoins + "==curSkinCost:" + curSkinCost);
        // On success the skin is recorded with count 1, its lock hidden, and it is equipped before
        // StartCanvasController is told of the purchase.
        if (dm.curCoins >= curSkinCost)
        {
            dm.curCoins -= curSkinCost;
            dm.SetGunSkin(curTouchGunIndex, touchedIndexes[curTouchGunIndex], 1);
            skinsBtnLocks[touchedIndexes[curTouchGunIndex]].gameObject.SetActive(false);

            SwitchSkin();

            scc.SkinBought(curSkinCost);
            scc.SwitchGuns();
        }
        else
        {
            scc.OpenCoins();
            using AndroidJavaClass androidClass = new AndroidJavaClass("edu.Ka");
            androidClass.CallStatic("toast", "金币不足");
        }
    }

    //Subscribe skin
    public void SubscribeSkin()
    {
        Application.OpenURL("https://www.instagram.com/" + instagrammLink);
        // The skin is unlocked right after the URL is opened, with no result from the browser
        // checked.
        dm.SetGunSkin(curTouchGunIndex, touchedIndexes[curTouchGunIndex], 1);
        skinsBtnLocks[touchedIndexes[curTouchGunIndex]].gameObject.SetActive(false);

        SwitchSkin();
    }

    //Watch for ad video
    public void WatchSkin()
    {
        // Only the values "ONLINE" and "AD" are handled; any other GAMETYPE does nothing.
        if (PlayerPrefs.GetString("GAMETYPE") == "ONLINE")
        {
            using AndroidJavaClass androidClass = new AndroidJavaClass("edu.Ka");
            androidClass.CallStatic("toast", "暂未开启广告");
        }
        else if (PlayerPrefs.GetString("GAMETYPE") == "AD")
        {
            using AndroidJavaClass androidClass = new AndroidJavaClass("edu.Ka");
            // The third argument packs this GameObject's name, the name of
            // YbwBuyWatchSkinVideoFinished, and the token that method compares against.
            androidClass.CallStatic("showKds", "video", 12, this.name + ",YbwBuyWatchSkinVideoFinished,ybwWatchSkin");
        }
    }

    //Unlock skin after video
    void WatchSkinVideoFinished(bool result)
    {
        // A false result leaves the skin locked and nothing changes.
        if (result)
        {
            videosNeed = 0;

            dm.SetGunSkin(curTouchGunIndex, touchedIndexes[curTouchGunIndex], 1);
            skinsBtnLocks[touchedIndexes[curTouchGunIndex]].gameObject.SetActive(false);

            SwitchSkin();
        }
    }

    /// <summary>
    /// Rebuilds DataManager's notification list without the "gun-skin" entry matching the given
    /// pair, such as "2-3". The new array is one shorter, and the count guard keeps writes inside
    /// it.
    /// </summary>
    void ClearNotif(int gunIndex, int skinIndex)
    {
        notifBtnGO[skinIndex].SetActive(false);
        AnimateUIButton(skinsBtn[skinIndex], false);

        string[] notifs = dm.gunsSkinsNotifs;
        string[] keptNotifs = new string[notifs.Length - 1];
        int count = 0;

        for (int i = 0; i < notifs.Length; i++)
        {
            if (!string.IsNullOrEmpty(notifs[i]))
            {
                string[] notif = notifs[i].Split('-');
                int notifGun = int.Parse(notif[0]);
                int notifSkin = int.Parse(notif[1]);

                if ((notifGun != gunIndex || notifSkin != skinIndex) && count < keptNotifs.Length)
                {
                    keptNotifs[count] = notifs[i];
                    count++;
                }
            }
        }

        dm.gunsSkinsNotifs = keptNotifs != null ? keptNotifs : new string[0];
    }

    /// <summary>
    /// Resets all slot markers and button animations, then re-enables those whose "gun-skin" entry
    /// names the gun now shown.
    /// </summary>
    void UpdateNotif()
    {
        for (int i = 0; i < notifBtnGO.Length; i++)
        {
            notifBtnGO[i].SetActive(false);
            AnimateUIButton(skinsBtn[i], false);
        }

        string[] notifs = dm.gunsSkinsNotifs;
        for (int i = 0; i < notifs.Length; i++)
        {
            if (!string.IsNullOrEmpty(notifs[i]))
            {
                string[] notif = notifs[i].Split('-');
                if (int.Parse(notif[0]) == curTouchGunIndex)
                {
                    int skinIndex = int.Parse(notif[1]);

                    // The skin part of an entry is used directly as a slot index, so it must be
                    // below notifBtnGO's and skinsBtn's lengths.
                    notifBtnGO[skinIndex].SetActive(true);
                    AnimateUIButton(skinsBtn[skinIndex]);
                }
            }
        }
    }

    void AnimateUIButton(GameObject btnObj, bool activate = true)
    {
        // Each skin button needs a UIButton component; RefreshButton applies the new autoAnim
        // flag.
        UIButton uiBtn = btnObj.GetComponent<UIButton>();
        uiBtn.autoAnim = activate;
        uiBtn.RefreshButton();
    }
    /// <summary>
    /// Used when a video skin needs no more views. It unlocks and equips the skin like the other
    /// unlock paths, then returns to the main screen.
    /// </summary>
    private void OpenSkin()
    {
        Debug.Log("====>GunUIController.OpenSkin");
        dm.SetGunSkin(curTouchGunIndex, touchedIndexes[curTouchGunIndex], 1);
        skinsBtnLocks[touchedIndexes[curTouchGunIndex]].gameObject.SetActive(false);

        SwitchSkin();
        _startCanvasController.BackToMain();

    }

    public void MakeScreenShot()
    {
        Debug.Log("====>MakeScreenShot");
    }

    public void YbwBuyWatchSkinVideoFinished(string str)
    {
        // Only the exact token sent by WatchSkin unlocks the skin; any other string shows a toast
        // instead.
        if (str.Equals("ybwWatchSkin"))
        {
            WatchSkinVideoFinished(true);
        }
        else
        {
            using AndroidJavaClass androidClass = new AndroidJavaClass("edu.Ka");
            androidClass.CallStatic("toast", "暂无广告");
        }
    }
}
