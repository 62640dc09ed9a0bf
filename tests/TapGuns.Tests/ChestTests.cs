using System;
using ELBELIA.TimeManagerSingleton;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The free chest on the menu.
public class ChestTests : GameTest {
    const string Chest = "Canvas/ChestFreeOpener/";
    /// <summary>
    /// Read once for the whole class: the free chest timer's length in seconds, which the time
    /// assertions are measured against.
    /// </summary>
    static readonly int FreeTime = (int)RSettings.GetInt("giftFreeTime");

    static bool On(string path) {
        return GameObject.Find(path) != null;
    }

    /// <summary>
    /// The label is parsed as a TimeSpan, so "01:00:00" gives 3600; a missing or non-time label
    /// throws.
    /// </summary>
    static int TimeLeft() {
        return (int)TimeSpan.Parse(Label("TimeText")).TotalSeconds;
    }

    /// <summary>
    /// The offset is negated, so SetTimerBack(3600) ages the chest's timer by an hour.
    /// </summary>
    static void SetTimerBack(int seconds) {
        Singleton<TimeManager>.Instance.ResetTimeStampForKey(RSettings.GetString("KEY_NONGAME_LOOTBOX_FREE_TIME"), -seconds);
    }

    /// <summary>
    /// The 150 frames cover both the 100 frames before the ad call and the 50 before the claim
    /// button appears, as measured in the first test.
    /// </summary>
    void OpenFreeChest() {
        Run("click StartCanvasController.OpenChest", "click ChestFreeOpener.OpenChest", "frames 150");
    }

    [Fact]
    public void OpeningTheFreeChestGivesAGiftAndStartsTheTimer() {
        Run("click StartCanvasController.OpenChest");
        Assert.True(On(Chest + "OpenBtn"));
        // Before the first opening the chest offers the plain open button and shows no timer.
        Assert.False(On(Chest + "ChestTime"));
        Run("click ChestFreeOpener.OpenChest", "frames 100");
        // After 100 frames a native ad has been requested, but the claim button is still absent.
        Assert.Contains("showKds native 14", AndroidDevices.KaCalls);
        Assert.False(On(Chest + "ClaimBtn"));
        Run("frames 50");
        Assert.True(On(Chest + "ClaimBtn"));
        Assert.Equal("奖励", Label("NameText"));
        // Opening uses up the free gift; it stays 0 until the timer runs out.
        Assert.Equal(0, dm.giftFree);
        Run("click StartCanvasController.BackToMain", "click StartCanvasController.OpenChest");
        Assert.True(On(Chest + "VideoOpenBtn"));
        Assert.False(On(Chest + "OpenBtn"));
        // Reopened, the video button replaces the open button, and the timer shows its full length
        // less at most two seconds already spent.
        Assert.InRange(TimeLeft(), FreeTime - 2, FreeTime);
    }

    [Fact]
    public void TheFirstChestGivesACoinSkinNotOwnedAndClaimOpensTheShopAtItsGun() {
        // Every coin-priced skin (entries starting "coins" in the gun's _SKINS list) is marked
        // owned except gun 5's skin 2, so that is the only coin skin the first chest can give.
        Guns guns = GameAssets.Guns;
        for (int g = 0; g < guns.guns.Length; g++) {
            string[] kinds = RSettings.GetString(guns.guns[g].name + "_SKINS").Split(',');
            for (int s = 0; s < kinds.Length; s++) {
                if (kinds[s].StartsWith("coins") && !(g == 5 && s == 2)) {
                    dm.SetGunSkin(g, s, 1);
                }
            }
        }
        OpenFreeChest();
        Assert.Equal(1, dm.GetGunSkin(5, 2));
        Assert.Equal(new[] { "5-2" }, dm.gunsSkinsNotifs);
        Assert.Equal(5, dm.tempGunOpen);
        Assert.True(On("Canvas/StartScreen/GunsBtn/Notif"));
        // A skin gift gives no coins and shows no coin reward.
        Assert.False(On(Chest + "GiftCoins"));
        Assert.Equal(0, dm.curCoins);
        Run("click ChestFreeOpener.ClaimGift");
        Assert.False(On("Canvas/ChestFreeOpener"));
        Assert.True(On("Canvas/ShopScreen"));
        // The shop's scroll index is asserted as the negative of the gun's index, -5 for gun 5.
        Assert.Equal(-5, Find<HorizontalScroll>().locationIndex);
        Assert.Equal(guns.guns[5].bullets.ToString(), Label("BulletsText"));
    }

    [Fact]
    public void ACoinsChestAddsAGiftAmountThatClaimCountsUpOnTheMenu() {
        // A count above 0 marks the first chest as already opened, so this chest gives coins
        // instead of a skin; opening it raises the count to 2.
        dm.freeChestCount = 1;
        OpenFreeChest();
        int coins = dm.curCoins;
        Assert.Contains(coins, RSettings.GetIntArray("FreeGiftAmmount"));
        Assert.Equal(coins.ToString(), GameObject.Find(Chest + "GiftCoins/Text").GetComponent<Text>().text);
        Assert.Empty(dm.gunsSkinsNotifs);
        Assert.Equal(2, dm.freeChestCount);
        Run("click ChestFreeOpener.ClaimGift");
        Assert.False(On("Canvas/ChestFreeOpener"));
        Assert.True(On("Canvas/StartScreen"));
        // Right after the claim the menu label is still below the new total; it counts up and
        // matches after 40 frames.
        Assert.True(int.Parse(Label("CoinsText")) < coins);
        Run("frames 40");
        Assert.Equal(coins.ToString(), Label("CoinsText"));
    }

    [Fact]
    public void TheTimerGoesOnAfterARestartAndItsEndMakesTheGiftFree() {
        OpenFreeChest();
        SetTimerBack(3600);
        Restart();
        Run("frames 60", "click StartCanvasController.OpenChest");
        Assert.Equal(0, dm.giftFree);
        Assert.True(On(Chest + "ChestTime"));
        // After an hour's rewind and a restart, the timer keeps running and is still not free: the
        // remaining time is FreeTime minus 3600, less up to two seconds.
        Assert.InRange(TimeLeft(), FreeTime - 3602, FreeTime - 3600);
        // A further FreeTime rewind puts the start past the whole timer, so the next frames free
        // the gift and drop the timer and video buttons.
        SetTimerBack(FreeTime);
        Run("frames 60");
        Assert.Equal(1, dm.giftFree);
        Assert.True(On(Chest + "OpenBtn"));
        Assert.False(On(Chest + "ChestTime"));
        Assert.False(On(Chest + "VideoOpenBtn"));
    }

    [Fact]
    public void TheVideoOpensTheChestWhenThereIsFillAndToastsOtherwise() {
        OpenFreeChest();
        Run("click StartCanvasController.BackToMain", "click StartCanvasController.OpenChest");
        // With GAMETYPE "ONLINE" the video is refused with a toast; the test switches to "AD" to
        // allow it.
        PlayerPrefs.SetString("GAMETYPE", "ONLINE");
        Run("click ChestFreeOpener.WatchVideo");
        Assert.Equal("toast 暂未开启广告", AndroidDevices.KaCalls[AndroidDevices.KaCalls.Count - 1]);
        PlayerPrefs.SetString("GAMETYPE", "AD");
        AdFill.Available = false;
        Run("click ChestFreeOpener.WatchVideo", "frames 150");
        Assert.Equal("toast 暂无广告", AndroidDevices.KaCalls[AndroidDevices.KaCalls.Count - 1]);
        // A video with no fill gives nothing: the count stays 1 and the video button remains.
        Assert.Equal(1, dm.freeChestCount);
        Assert.True(On(Chest + "VideoOpenBtn"));
        AdFill.Available = true;
        Run("click ChestFreeOpener.WatchVideo", "frames 150");
        Assert.Contains("showKds video 12 ChestFreeOpener,TelvotecWatchVideo,telvotecChest", AndroidDevices.KaCalls);
        Assert.Equal(2, dm.freeChestCount);
        Assert.True(On(Chest + "ClaimBtn"));
    }
}
