/*
 * Drives the menu's gun shop by clicking the screen controllers' methods by name and reading the
 * hierarchy under fixed paths. Shown returns which skin button is active, LockIcon reads a skin
 * slot's lock sprite, and Dots counts the enlarged page dots. Tests set coins or prefs before
 * opening the shop, then check the wallet, owned skins through GetGunSkin, the equipped gun and
 * skin, and the native calls recorded in KaCalls. The shop opens on the equipped gun, so a test
 * moves to gun 1 with NextItem before its checks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The gun shop on the menu. Gun 1 (Revolver) sells coins_300, coins_500, coins_500, video_8, video_8, chest.
public class ShopTests : GameTest {
    const string UI = "Canvas/ShopScreen/GunUIController/";
    const string Scroll = "Canvas/ShopScreen/HorizontalScroll/";

    /// <summary>
    /// GameObject.Find returns only active objects, so this tells whether the object is shown.
    /// </summary>
    static bool On(string path) {
        return GameObject.Find(path) != null;
    }

    // The one button shown for the touched skin.
    static string Shown() {
        // Single throws when no button or more than one is active, so every call also checks that
        // exactly one is visible.
        return new[] { "BuyBtn", "WatchBtn", "NoWatchBtn", "ChestBtn", "SubscribeBtn", "SelectBtn", "SelectedBtn" }.Single(b => On(UI + b));
    }

    static string LockIcon(int skin) {
        GameObject icon = GameObject.Find(UI + "Skin" + skin + "/Lock/LockIcon");
        // "none" when the slot shows no lock icon, as for an owned skin.
        return icon == null ? "none" : icon.GetComponent<Image>().sprite.name;
    }

    static int Dots(string row) {
        // Counts the row's dots scaled above 0.5 on x.
        return GameObject.Find(Scroll + row).transform.Cast<Transform>().Count(t => t.localScale.x > 0.5f);
    }

    [Fact]
    public void BuyingASkinTakesItsPriceAndEquipsIt() {
        dm.curCoins = 700;
        Run("click StartCanvasController.OpenShop");
        Assert.Equal("SelectedBtn", Shown());
        Assert.Equal("none", LockIcon(0));
        // Moves from gun 0 to gun 1 and touches its second skin, priced 500.
        Run("click HorizontalScroll.NextItem", "click GunUIController.TouchedSkin 1");
        Assert.Equal("BuyBtn", Shown());
        Assert.Equal("500", GameObject.Find(UI + "BuyBtn/Text").GetComponent<Text>().text);
        // 700 coins minus 500 leaves 200; the 40 frames let the coin label catch up.
        Run("click GunUIController.BuySkin", "frames 40");
        Assert.Equal(200, dm.curCoins);
        Assert.Equal("200", Label("CoinsText"));
        Assert.Equal(1, dm.GetGunSkin(1, 1));
        Assert.Equal((1, 1), (dm.curGun, dm.curSkin));
        Assert.Equal("SelectedBtn", Shown());
        Assert.Equal("none", LockIcon(1));
    }

    [Fact]
    public void TooFewCoinsOpenTheCoinsScreenAndBuyNothing() {
        // One coin short of the cheapest skin, 300; BuySkin acts on the skin touched when the page
        // opens, skin 0.
        dm.curCoins = 299;
        Run("click StartCanvasController.OpenShop", "click HorizontalScroll.NextItem", "click GunUIController.BuySkin");
        Assert.Contains("toast 金币不足", AndroidDevices.KaCalls);
        Assert.True(On("Canvas/CoinsScreen"));
        Assert.Equal(299, dm.curCoins);
        Assert.Equal(0, dm.GetGunSkin(1, 0));
        Assert.Equal((0, 0), (dm.curGun, dm.curSkin));
        Assert.Equal("BuyBtn", Shown());
    }

    [Fact]
    public void EachSkinShowsItsLockAndButtonAndAnOwnedOneIsEquippedForTheLevel() {
        dm.curCoins = 600;
        dm.showTutor = false;
        Run("click StartCanvasController.OpenShop", "click HorizontalScroll.NextItem");
        // Gun 1's locks follow its sale list: three coin skins, two video skins and one chest
        // skin.
        Assert.Equal(new[] { "LockCoins", "LockCoins", "LockCoins", "LockVideo", "LockVideo", "LockChest" }, Enumerable.Range(0, 6).Select(LockIcon));
        Run("click GunUIController.TouchedSkin 4");
        Assert.Equal("WatchBtn", Shown());
        Run("click GunUIController.TouchedSkin 5");
        Assert.Equal("ChestBtn", Shown());
        // Buys gun 1's skin 0 for 300 of the 600 coins, then gun 2's skin 0 with the rest; the
        // last purchase is the one equipped.
        Run("click GunUIController.TouchedSkin 0", "click GunUIController.BuySkin", "click HorizontalScroll.NextItem", "click GunUIController.BuySkin");
        Assert.Equal((2, 0), (dm.curGun, dm.curSkin));
        Run("click HorizontalScroll.PrevItem");
        Assert.Equal("none", LockIcon(0));
        // Back on gun 1 the owned skin is unlocked but not equipped, so Select is offered.
        Assert.Equal("SelectBtn", Shown());
        Run("click GunUIController.SwitchSkin");
        Assert.Equal((1, 0), (dm.curGun, dm.curSkin));
        Assert.Equal("SelectedBtn", Shown());
        Run("click StartCanvasController.BackToMain", "click StartCanvasController.OpenShop");
        // Reopening the shop scrolls to the equipped gun: the index is the negated gun number, -1
        // for gun 1.
        Assert.Equal(-1, Find<HorizontalScroll>().locationIndex);
        Assert.Equal("SelectedBtn", Shown());
        Run("click StartCanvasController.Play", "frames 2");
        // The level's gun wears the texture of the equipped gun 1, skin 0.
        Assert.Same(GameAssets.Guns.guns[1].skins[0].skin, Find<Gun>().material.mainTexture);
    }

    [Fact]
    public void AWatchedVideoUnlocksAndEquipsTheSkinAndNoFillToasts() {
        // Set so the shop offers the video path.
        PlayerPrefs.SetString("GAMETYPE", "AD");
        Run("click StartCanvasController.OpenShop", "click HorizontalScroll.NextItem", "click GunUIController.TouchedSkin 3");
        // Without ad fill, WatchSkin only toasts and leaves the skin locked.
        AdFill.Available = false;
        Run("click GunUIController.WatchSkin");
        Assert.Equal("toast 暂无广告", AndroidDevices.KaCalls[AndroidDevices.KaCalls.Count - 1]);
        Assert.Equal(0, dm.GetGunSkin(1, 3));
        Assert.Equal("WatchBtn", Shown());
        AdFill.Available = true;
        Run("click GunUIController.WatchSkin");
        // The video call names the controller and its finish handler; the finish unlocks and
        // equips the skin.
        Assert.Contains("showKds video 12 GunUIController,YbwBuyWatchSkinVideoFinished,ybwWatchSkin", AndroidDevices.KaCalls);
        Assert.Equal(1, dm.GetGunSkin(1, 3));
        Assert.Equal((1, 3), (dm.curGun, dm.curSkin));
        Assert.Equal("SelectedBtn", Shown());
        Assert.Equal("none", LockIcon(3));
    }

    [Fact]
    public void ScrollingSnapsToAGunAndStopsAtBothEnds() {
        int last = GameAssets.Guns.guns.Length - 1;
        // PrevItem at the first gun stays at index 0.
        Run("click StartCanvasController.OpenShop", "click HorizontalScroll.PrevItem");
        HorizontalScroll scroll = Find<HorizontalScroll>();
        Transform node = GameObject.Find(Scroll + "Guns").transform;
        Assert.Equal(0, scroll.locationIndex);
        // A drag to the right at the first gun does not move it; the left arrow is disabled and
        // all the other dots sit on the right.
        Run("touch 100 960", "click HorizontalScroll.ScrollTouched", "touch 900 960", "release", "frames 30");
        Assert.Equal(0, scroll.locationIndex);
        Assert.False(GameObject.Find(Scroll + "LeftArrow").GetComponent<Button>().interactable);
        Assert.Equal((0, last), (Dots("CirclesL"), Dots("CirclesR")));
        // A drag to the left moves one gun: index -1 and the gun row at x -600, so each gun is 600
        // units wide.
        Run("touch 900 960", "click HorizontalScroll.ScrollTouched", "touch 250 960", "release", "frames 30");
        Assert.Equal(-1, scroll.locationIndex);
        Assert.InRange(node.localPosition.x, -601f, -599f);
        Assert.Equal(GameAssets.Guns.guns[1].bullets.ToString(), Label("BulletsText"));
        // From gun 1, last clicks are one more than needed to reach the end, so this also checks
        // NextItem stops there.
        for (int i = 0; i < last; i++) {
            Run("click HorizontalScroll.NextItem");
        }
        // A left drag at the last gun stays at -last.
        Run("touch 900 960", "click HorizontalScroll.ScrollTouched", "touch 100 960", "release", "frames 30");
        Assert.Equal(-last, scroll.locationIndex);
        Assert.Equal(GameAssets.Guns.guns[last].bullets.ToString(), Label("BulletsText"));
        Assert.False(GameObject.Find(Scroll + "RightArrow").GetComponent<Button>().interactable);
        Assert.True(GameObject.Find(Scroll + "LeftArrow").GetComponent<Button>().interactable);
        Assert.Equal((last, 0), (Dots("CirclesL"), Dots("CirclesR")));
    }

    [Fact]
    public void AChestSkinKeepsItsBadgeUntilItIsLookedAt() {
        Run("click StartCanvasController.OpenShop", "click StartCanvasController.BackToMain");
        // The 150 frames let the chest open before its gift is read.
        Run("click StartCanvasController.OpenChest", "click ChestFreeOpener.OpenChest", "frames 150");
        // The notice is one "gun-skin" text, and gift[1] is the skin slot.
        string[] gift = dm.gunsSkinsNotifs.Single().Split('-');
        // The menu's guns button shows the badge while the notice is unread.
        Assert.True(On("Canvas/StartScreen/GunsBtn/Notif"));
        Run("click ChestFreeOpener.ClaimGift");
        Assert.Equal("BuyBtn", Shown());
        // Claiming opens the shop on the gift's gun with a badge on its skin.
        Assert.True(On(UI + "Skin" + gift[1] + "/Notif"));
        Run("click HorizontalScroll.NextItem", "click HorizontalScroll.PrevItem");
        // Scrolling away and back keeps the badge.
        Assert.True(On(UI + "Skin" + gift[1] + "/Notif"));
        // Touching that skin clears its badge, empties the notice list and removes the menu badge.
        Run("click GunUIController.TouchedSkin " + gift[1]);
        Assert.False(On(UI + "Skin" + gift[1] + "/Notif"));
        Assert.Empty(dm.gunsSkinsNotifs);
        Run("click StartCanvasController.BackToMain");
        Assert.False(On("Canvas/StartScreen/GunsBtn/Notif"));
    }
}
