using System;
using System.Linq;
using ELBELIA.TimeManagerSingleton;
using VoxelBusters.NativePlugins;
using Xunit;

// DataManager's settings, leaving and coming back, timers, offers and sharing.
public class DataManagerTests : GameTest {
    static TimeManager tm => Singleton<TimeManager>.Instance;

    /// <summary>
    /// The four offer timestamp keys in offer order, so offerKeys[0] belongs to offer 1 of
    /// OfferArray.
    /// </summary>
    static readonly string[] offerKeys = {
        Def<string>("KEY_NONGAME_SPECIAL_OFFER_1_TIME"), Def<string>("KEY_NONGAME_SPECIAL_OFFER_2_TIME"),
        Def<string>("KEY_NONGAME_SPECIAL_OFFER_3_TIME"), Def<string>("KEY_NONGAME_SPECIAL_OFFER_4_TIME")
    };

    // DefaultSettings is internal to the game: its values by name.
    static T Def<T>(string name) {
        // Reads a public static field of the game's DefaultSettings type through reflection. A
        // missing type or field throws, and T must be the field's exact type: an int field read as
        // long fails to unbox.
        return (T)typeof(DataManager).Assembly.GetType("DefaultSettings").GetField(name).GetValue(null);
    }

    static NotificationService notices => NPBinding.NotificationService;

    // Seconds from now to each scheduled notice, in the order scheduled.
    static double[] NoticesIn() {
        // Measured from now, so the values shrink as the test runs; the array keeps the scheduling
        // order.
        return notices.Scheduled.Select(n => (n.FireDate - DateTime.Now).TotalSeconds).ToArray();
    }

    /// <summary>
    /// Accepts up to 5 seconds already elapsed since the value was set, and 1 second over.
    /// </summary>
    static void AssertNear(double expected, double actual) {
        Assert.InRange(actual, expected - 5, expected + 1);
    }

    [Fact]
    public void SettingsAreKeptAcrossARestartAndRaiseTheirEvents() {
        int soundEvents = 0, notifyEvents = 0;
        DataManager.OnSoundMuteChanged += () => soundEvents++;
        DataManager.OnNotifyMuteChanged += () => notifyEvents++;
        // A "click" command can pass an argument to a setter, here 120 coins and level 7.
        Run("click DataManager.set_curCoins 120", "click DataManager.set_curLevel 7");
        Assert.Equal("120", Label("CoinsText"));

        Run("scene 2", "frames 5", "click DataManager.set_musicMute true", "click DataManager.set_soundMute true",
            "click DataManager.set_vibroMute true", "click DataManager.set_notifyMute false");
        Assert.True(Logged("[music] off"));
        Assert.Equal(1, soundEvents);
        Assert.Equal(1, notifyEvents);
        Assert.True(notices.GrantedTypes.HasFlag(NotificationType.Alert));

        Run("focus off");
        // With no chest timer running, leaving schedules only the three come-back notices; muting
        // removes them.
        Assert.Equal(3, notices.Scheduled.Count);
        Run("click DataManager.set_notifyMute true");
        Assert.Empty(notices.Scheduled);
        Run("click DataManager.set_notifyMute false");

        Restart();
        Assert.Equal(new object[] { 120, 7, true, true, true, false },
            new object[] { dm.curCoins, dm.curLevel, dm.soundMute, dm.musicMute, dm.vibroMute, dm.notifyMute });
        // The device keeps the permission: the notices come with no new prompt.
        Run("focus off");
        Assert.Equal(3, notices.Scheduled.Count);
        Assert.False(Logged("[Notifications] granted"));
        Run("scene 2", "frames 60", "touch", "frames 30", "release", "frames 30");
        // Sound and music stay muted after the restart, so playing a level logs neither.
        Assert.False(Logged("[sound]"));
        Assert.False(Logged("[music] game"));
    }

    [Fact]
    public void LeavingSchedulesTheNoticesAndComingBackRemovesThemAndCounts() {
        Run("click DataManager.set_showTutor false", "click DataManager.set_notifyMute false",
            "click StartCanvasController.OpenChest", "click ChestFreeOpener.OpenChest", "frames 200");
        Assert.Equal(0, dm.giftFree);

        Run("focus off");
        // A running chest timer adds three gift notices to the three come-back ones; coming back
        // removes all six and counts one return.
        Assert.Equal(6, notices.Scheduled.Count);
        Run("focus on");
        Assert.Empty(notices.Scheduled);
        Assert.Equal(2, dm.runCount);
    }

    [Fact]
    public void NoticesComeAtTheGiftTimeAndTheComeBackTimes() {
        int day = Def<int>("InSecondsDay"), week = Def<int>("InSecondsWeek");
        Run("click DataManager.set_notifyMute false");
        tm.ResetTimeStampForKey(Def<string>("KEY_NONGAME_LOOTBOX_FREE_TIME"), -600);
        Run("focus off");
        double[] s = NoticesIn();
        Assert.Equal(6, s.Length);
        // Ten minutes into the chest timer, the gift notices come when the timer ends, then a day
        // and a week from now. The come-back notices come at two days, then two days plus one and
        // plus two weeks.
        double[] expected = { Def<int>("giftFreeTime") - 600, day, week, 2 * day, 2 * day + week, 2 * day + 2 * week };
        for (int i = 0; i < 6; i++) {
            AssertNear(expected[i], s[i]);
        }
        Assert.All(notices.Scheduled.Take(3), n => Assert.Contains(n.AlertBody, Def<string[]>("FreeGiftNotifText")));
        Assert.All(notices.Scheduled.Skip(3), n => Assert.Contains(n.AlertBody, Def<string[]>("ReturnNotifText")));

        // The gift is ready: only the come-back notices.
        tm.ResetTimeStampForKey(Def<string>("KEY_NONGAME_LOOTBOX_FREE_TIME"), -Def<int>("giftFreeTime"));
        Run("focus on", "focus off");
        AssertNear(2 * day, NoticesIn()[0]);
        Assert.Equal(3, notices.Scheduled.Count);

        // Not allowed by the device, or muted: none.
        notices.GrantedTypes = NotificationType.Badge;
        Run("focus on", "focus off");
        Assert.Empty(notices.Scheduled);
        notices.GrantedTypes = NotificationType.Alert;
        dm.notifyMute = true;
        Run("focus on", "focus off");
        Assert.Empty(notices.Scheduled);
    }

    [Fact]
    public void EveryThirdReturnAsksForTheMembershipButNotDuringTutorialReviveMembershipOrPaying() {
        // While the tutorial is on, returns are not counted: runCount stays 1.
        Run("focus off", "focus on", "focus off", "focus on");
        Assert.Equal(1, dm.runCount);

        dm.showTutor = false;
        // The second counted return (runCount 2) opens nothing; the third (runCount 3) opens the
        // membership popup.
        Run("focus off", "focus on");
        Assert.Null(Find<MembershipScript>());
        Run("focus off", "focus on");
        Assert.Equal(3, dm.runCount);
        Assert.NotNull(Find<MembershipScript>());
        // While the popup is up, and while reviveOpened is set, returns are not counted.
        Run("focus off", "focus on");
        Assert.Equal(3, dm.runCount);

        Run("click MembershipScript.Close");
        dm.reviveOpened = true;
        Run("focus off", "focus on");
        Assert.Equal(3, dm.runCount);
        dm.reviveOpened = false;

        // During a level: it opens there too, and while it is up a touch fires nothing.
        Run("scene 2", "frames 60", "focus off", "focus on", "focus off", "focus on", "focus off", "focus on");
        Assert.Equal(6, dm.runCount);
        Assert.NotNull(Find<MembershipScript>());
        Run("touch", "release");
        Assert.False(Logged("[sound] shoot"));
        Run("click MembershipScript.Close", "touch", "release");
        Assert.True(Logged("[sound] shoot"));

        // With a subscription running past now, returns are neither counted nor prompted: the
        // count stays 6 after the restart.
        dm.SubscriptionExpirationUTCTime = DateTime.UtcNow.AddDays(7);
        Restart();
        Run("focus off", "focus on", "focus off", "focus on", "focus off", "focus on");
        Assert.Equal(6, dm.runCount);
        Assert.Null(Find<MembershipScript>());
    }

    [Fact]
    public void WhenReadyADueGiftIsFreedAndAnUnpaidUserHasNoMemberSkins() {
        Run("click StartCanvasController.OpenChest", "click ChestFreeOpener.OpenChest", "frames 200");
        Assert.Equal(0, dm.giftFree);
        Restart();
        Assert.Equal(0, dm.giftFree);

        // Rewinding by the full gift time makes the next start free the gift and delete the timer
        // key.
        tm.ResetTimeStampForKey(Def<string>("KEY_NONGAME_LOOTBOX_FREE_TIME"), -Def<int>("giftFreeTime"));
        Restart();
        Assert.Equal(1, dm.giftFree);
        Assert.False(tm.HasKey(Def<string>("KEY_NONGAME_LOOTBOX_FREE_TIME")));
        Assert.False(dm.subscriptionActive);
        Assert.False(dm.userPaying);
        // Without a subscription or payment, skin 5 of each of the 16 guns is 0, yet the
        // "kngag_15_5" key is still written.
        Assert.All(Enumerable.Range(0, 16), g => Assert.Equal(0, dm.GetGunSkin(g, 5)));
        Assert.True(SPlayerPrefs.HasKey("kngag_15_5"));
    }

    [Fact]
    public void AMemberGetsTheBonusForEachDaySinceMidnightAndTheSkinsUntilItEnds() {
        string key = Def<string>("KEY_NONGAME_CHECK_SUBSCRIPTION_LAST_TIME");
        int checkedEvents = 0;
        // The expiry is set before Restart so the start sees an active subscription and grants
        // skin 5 of every gun.
        dm.SubscriptionExpirationUTCTime = DateTime.UtcNow.AddDays(7);
        Restart();
        DataManager.OnSubscriptionChecked += () => checkedEvents++;
        Assert.True(dm.subscriptionActive);
        Assert.All(Enumerable.Range(0, 16), g => Assert.Equal(1, dm.GetGunSkin(g, 5)));
        Assert.Equal(0, dm.memberCoins);
        int toMidnight = (int)(DateTime.Now.AddDays(1).Date - DateTime.Now).TotalSeconds;
        // The next subscription check is due at the coming local midnight.
        AssertNear(toMidnight, tm.FireTimeWithTimeInterval(0, key));

        // The menu pays the bonus into the wallet, counting it up, once.
        int bonus = Def<int>("SubscriptionDailyBonus");
        // Moving the stamp back one second makes the check due; the bonus goes straight into
        // curCoins, the label counts up over 60 frames, and memberCoins stays 0.
        tm.ResetTimeStampForKey(key, -1);
        Run("click DataManager.CheckSubscription", "frames 60");
        Assert.Equal(bonus, dm.curCoins);
        Assert.Equal(bonus.ToString(), Label("CoinsText"));
        Assert.Equal(0, dm.memberCoins);
        Assert.Equal(1, checkedEvents);
        AssertNear(toMidnight, tm.FireTimeWithTimeInterval(0, key));

        // Rewound one day and a second, the restart pays two more bonuses, 3 × bonus in all; a
        // second restart pays none.
        tm.ResetTimeStampForKey(key, -Def<int>("InSecondsDay") - 1);
        Restart();
        Assert.Equal(3 * bonus, dm.curCoins);
        Restart();
        Assert.Equal(3 * bonus, dm.curCoins);

        // An expiry a minute ago makes the start drop the subscription and take skin 5 away from
        // every gun.
        dm.SubscriptionExpirationUTCTime = DateTime.UtcNow.AddMinutes(-1);
        Restart();
        Assert.False(dm.subscriptionActive);
        Assert.All(Enumerable.Range(0, 16), g => Assert.Equal(0, dm.GetGunSkin(g, 5)));
    }

    [Fact]
    public void SpecialOffersOpenOneAfterAnotherAndEndWhenRemoved() {
        // Each entry is "offer-seconds", four offers 432000 seconds apart starting at 1200.
        Assert.Equal(new[] { "1-1200", "2-433200", "3-865200", "4-1297200" }, dm.OfferArray);
        Run("click DataManager.CheckOffer");
        Assert.Equal(0, dm.curOfferIndex);
        // Before any offer opens the index is 0 and GetOfferTime returns -1000.
        Assert.Equal(-1000, dm.GetOfferTime());

        // Offer 1 started 100 seconds ago: after the restart it is open with its duration less 100
        // left, and the shop shows a notice.
        tm.ResetTimeStampForKey(offerKeys[0], -100);
        Restart();
        Assert.Equal(1, dm.curOfferIndex);
        Assert.True(dm.curShowShopNotif);
        AssertNear(Def<int>("OfferDuration") - 100, dm.GetOfferTime());
        // Removing it and checking again closes it: index 0.
        Run("click DataManager.RemoveOffer", "click DataManager.CheckOffer");
        Assert.Equal(0, dm.curOfferIndex);

        Assert.Equal(4, dm.SpecialOffer.Count);
        Assert.Equal("Starter Pack", dm.SpecialOffer[0]["title"]);
        Assert.Equal(1000, dm.SpecialOffer[0]["coins"]);
    }

    [Fact]
    public void AnOfferIsOpenOnlyInsideItsWindowAndASeasonPastItsEndStartsAnew() {
        int d = Def<int>("OfferDuration");
        // Offers 1 and 2 are past their windows and offer 3 started 100 seconds ago, so offer 3 is
        // the open one, and a check keeps it.
        tm.ResetTimeStampForKey(offerKeys[0], -3 * d);
        tm.ResetTimeStampForKey(offerKeys[1], -2 * d);
        tm.ResetTimeStampForKey(offerKeys[2], -100);
        Restart();
        Assert.Equal(3, dm.curOfferIndex);
        Run("click DataManager.CheckOffer");
        Assert.Equal(3, dm.curOfferIndex);
        AssertNear(d - 100, dm.GetOfferTime());

        // Once offer 3 has run its full duration it closes, and offer 4 stamped 10 seconds ahead
        // is not yet open.
        tm.ResetTimeStampForKey(offerKeys[2], -d);
        Run("click DataManager.CheckOffer");
        Assert.Equal(0, dm.curOfferIndex);
        tm.ResetTimeStampForKey(offerKeys[3], 10);
        Run("click DataManager.CheckOffer");
        Assert.Equal(0, dm.curOfferIndex);

        // When offer 4 is past its end, the restart writes a new season: all four times move later
        // by 344400 seconds. Offer 1 then fires an OfferInterval after the old season's end.
        tm.ResetTimeStampForKey(offerKeys[3], -d);
        Restart();
        Assert.Equal(new[] { "1-345600", "2-777600", "3-1209600", "4-1641600" }, dm.OfferArray);
        AssertNear(Def<int>("OfferInterval") + d, tm.FireTimeWithTimeInterval(d, offerKeys[0]));
        Assert.Equal(0, dm.curOfferIndex);

        // Ending offer 4 again through CheckOffer leaves OfferArray as just "0"; the next restart
        // rebuilds it from "1-1200".
        tm.ResetTimeStampForKey(offerKeys[3], -d);
        Run("click DataManager.CheckOffer");
        Assert.Equal(new[] { "0" }, dm.OfferArray);
        Restart();
        Assert.Equal("1-1200", dm.OfferArray[0]);
    }

    [Fact]
    public void SharingScoresReviewCloudAndCleaning() {
        Assert.True(Logged("[iCloud] Initialise"));
        Assert.True(Logged("Successfully Initialised in-memory keys and values."));

        // The screenshot share is sent by command and the image share directly; after one frame
        // both sheets are recorded, the screenshot one first.
        Run("click DataManager.ShareWithScreen");
        dm.ShareWithImage(new UnityEngine.Texture2D(4, 4));
        Run("frames 1");
        ShareSheet screen = NPBinding.Sharing.Shown[0], image = NPBinding.Sharing.Shown[1];
        Assert.True(screen.HasScreenShot);
        Assert.Equal(Def<string>("ShareScoreUrlA"), screen.URL);
        Assert.Contains("#gunblast", screen.Text);
        Assert.NotNull(image.Image);
        Assert.Equal(Def<string>("ShareScoreUrlA"), image.URL);
        Assert.Contains(image.Text, Def<string[]>("SharingGunText"));

        // Reporting scores sends the current level to HIGH_LEVEL.
        Run("click DataManager.set_curLevel 7", "click DataManager.UpdateScores");
        Assert.Equal(new GameServices.Score("HIGH_LEVEL", 7), NPBinding.GameServices.ReportedScores.Single());
        Run("click DataManager.ShowLeaderboard HIGH_LEVEL", "click DataManager.MakeReview");
        Assert.True(Logged("[GameCenter] leaderboard HIGH_LEVEL"));
        Assert.True(Logged("[OpenURL] " + Def<string>("RateUsUrlA")));

        // DataManagerClean zeroes coins and level, and after a restart the game counts as run for
        // the first time.
        Run("click DataManager.set_curCoins 50", "click DataManager.DataManagerClean");
        Assert.Equal(0, dm.curCoins);
        Assert.Equal(0, dm.curLevel);
        Restart();
        Assert.True(dm.firstTimeRun);
    }
}
