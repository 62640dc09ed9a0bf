using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ELBELIA;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

// The ad layer: AdsManager over the networks named in Resources/AdSettings.json, on the SDK stand-ins.
public class AdsTests : GameTest {
    const string GoogleBanner = "[AdMob] banner ca-app-pub-0000000000000000/0000000003";
    readonly List<string> answers = new List<string>();

    // The full-screen events and the callback's answers ("place rewarded"), in the order they come.
    public AdsTests() {
        AdsManager.OnFullscreenStarted += () => answers.Add("started");
        AdsManager.OnFullscreenFinished += () => answers.Add("finished");
    }

    /// <summary>
    /// Clearing both lists means the assertions see only this video's log lines and answers.
    /// </summary>
    void StartVideo() {
        log.Clear();
        answers.Clear();
        AdsManager.Instance.StartRewardedAd((place, rewarded) => answers.Add(place + " " + rewarded));
    }

    [Fact]
    public void AFallIsRevivedByARewardedVideo() {
        Run("scene 2", "frames 60");
        for (int i = 0; i < 10; i++) {
            Run("touch", "release", "frames 40");
        }
        GameController gc = GameController.instance;
        // Ten taps, then at most 100 × 20 frames for the game to reach GameOver; the loop stops as
        // soon as it does.
        for (int i = 0; i < 100 && gc.gState != GameController.GameState.GameOver; i++) {
            Run("frames 20");
        }
        Assert.Equal(GameController.GameState.GameOver, gc.gState);
        // Only what the continue click produces is left to check.
        log.Clear();
        Run("click ContinueController.WatchAD");
        Assert.True(Logged("[AdMob] rewarded video ca-app-pub-0000000000000000/0000000002 shown, watched and closed"));
        Assert.True(Logged("[music] off"));
        Assert.Equal(GameController.GameState.Playing, gc.gState);
    }

    // With no fill no network loads another video after its own: the next one in the settings' order plays.
    [Fact]
    public void EachNetworkRewardsByItsRuleInTurnUntilNoneHasFill() {
        AdFill.Available = false;
        string[] shown = { "[AdMob] rewarded video", "[AudienceNetwork] rewarded video", "[AppLovin] REWARDAPPROVEDINFO" };
        // Each pass uses up one network's already loaded video; with no fill no new one loads, so
        // the next pass falls to the next network in order.
        foreach (string sdk in shown) {
            StartVideo();
            Assert.True(Logged(sdk));
            Assert.Equal(new[] { "started", "rewarded True", "finished" }, answers);
        }
        // AppLovin's hidden event is logged as well as its reward.
        Assert.True(Logged("NetworkApplovin: onAppLovinEventReceived: HIDDENREWARDED"));

        // AdColony rewards when its ad closes, a frame later.
        StartVideo();
        Assert.True(Logged("[AdColony] video vz0000000000000000 shown"));
        Assert.Equal(new[] { "started" }, answers);
        // Two frames give the close that comes a frame later time to arrive.
        Run("frames 2");
        Assert.Equal(new[] { "started", "rewarded True", "finished" }, answers);

        // Unity asks for fill as it shows, and rewards on ShowResult.Finished.
        Assert.False(AdsManager.Instance.IsRewardedAdAvailable(null));
        AdFill.Available = true;
        StartVideo();
        Assert.True(Logged("[UnityAds] rewardedVideo shown: Finished"));
        Assert.Equal(new[] { "started", "rewarded True", "finished" }, answers);

        // No fill anywhere: nothing plays, no full-screen, no callback.
        AdFill.Available = false;
        Assert.False(AdsManager.Instance.IsRewardedAdAvailable(null));
        StartVideo();
        Run("frames 2");
        Assert.Empty(answers);
    }

    // Each time a video's next load fails once (here Google, Facebook, AppLovin, AdColony in turn), the network loads again.
    [Fact]
    public void ANetworkWhoseLoadFailsOnceLoadsAgain() {
        List<AdNetwork> networks = AdsManager.Instance.networks;
        // As soon as a failed load is printed, fill comes back, so only a second load can make the
        // network available again.
        EngineHost.Log = line => {
            log.Add(line);
            if (line.EndsWith(" no fill") || line.EndsWith("FAILED")) AdFill.Available = true;
        };
        // By the order checked in another test, 1 to 4 are Google, Facebook, AppLovin and
        // AdColony.
        foreach (int i in new[] { 1, 2, 3, 4 }) {
            // Three plays each, so the reload is seen after every play, not just after the first.
            for (int played = 0; played < 3; played++) {
                // Fill is off before each play, so the load that follows the play fails.
                AdFill.Available = false;
                Assert.True(networks[i].PlayAd("rewarded", "video"));
                Run("frames 2");
                Assert.True(networks[i].IsAdAvailable("rewarded", "video"));
            }
        }
    }

    [Fact]
    public void ABannerIsShownAndCancelledAndAVideoHidesIt() {
        AdsManager ads = AdsManager.Instance;
        ads.ShowBanner();
        Assert.True(Logged(GoogleBanner + " shown at Top"));
        Assert.True(Logged("Ads: banner of NetworkGoogle shown at the top"));
        ads.CancelBanner();
        Assert.True(Logged(GoogleBanner + " removed"));

        // Asked for again while it is shown, it is still removed on cancel.
        ads.ShowBanner();
        ads.ShowBanner();
        // Only the lines from the cancel that follows are checked.
        log.Clear();
        ads.CancelBanner();
        Assert.True(Logged(GoogleBanner + " removed"));

        // A full-screen video: DataManager hides the banner, and does not ask for it again (noAdsBought).
        log.Clear();
        ads.ShowBanner();
        StartVideo();
        Assert.True(Logged(GoogleBanner + " removed"));
        Assert.False(Logged(GoogleBanner + " shown"));

        // No fill: the banner fails to load and is hidden.
        AdFill.Available = false;
        log.Clear();
        ads.ShowBanner();
        Assert.True(Logged("NetworkGoogle: Banner failed to load: No fill"));
        Assert.True(Logged("Ads: banner of NetworkGoogle hidden"));
    }

    [Fact]
    public void NetworksAreSetUpFromTheSettingsAndTrackPurchasesWithTheRevenueMultiplied() {
        List<AdNetwork> networks = AdsManager.Instance.networks;
        // The other tests pick networks by these positions.
        Assert.Equal(new[] { "NetworkAppsFlyer", "NetworkGoogle", "NetworkFacebook", "NetworkApplovin", "NetworkAdColony", "NetworkUnity" },
            networks.Select(n => n.GetType().Name));
        Assert.Equal("TESTDEVKEY0000000000", AppsFlyer.DevKey);
        Assert.Equal("id0000000000", AppsFlyer.AppId);
        Assert.True(AppsFlyer.IsDebug);
        Assert.True(Logged("NetworkApplovin: onAppLovinEventReceived: LOADEDREWARDED"));

        // Only the tracking networks track; each multiplies the revenue by its own 0.7.
        Assert.Equal(new[] { true, false, true, false, false, true }, networks.Select(n => n.TrackPurchase("coins", 2f, "USD")));
        // Computed in float, as the networks compute it, so strings and values compare equal: 2 ×
        // 0.7 = 1.4.
        float revenue = 2f * 0.7f;
        AppsFlyer.Event af = AppsFlyer.Tracked.Single(e => e.Name == "af_purchase");
        Assert.Equal(revenue.ToString(), af.Values["af_revenue"]);
        Assert.Equal("USD", af.Values["af_currency"]);
        FB.Event fb = FB.Logged.Single(e => e.Kind == "LogPurchase");
        Assert.Equal(revenue, fb.Value);
        Assert.Equal("USD", fb.Currency);
        // Unity Analytics gets the same float, converted to decimal.
        Assert.Equal((decimal)revenue, Analytics.Sent.Single(e => e.Kind == "Transaction").Amount);

        ((NetworkAppsFlyer)networks[0]).TrackEvent("level");
        ((NetworkFacebook)networks[2]).TrackEvent("level");
        ((NetworkUnity)networks[5]).TrackEvent("level");
        // The AppsFlyer event name carries the "af_" prefix, and its value is "0".
        Assert.Contains(AppsFlyer.Tracked, e => e.Name == "af_level" && e.Value == "0");
        Assert.Contains(FB.Logged, e => e.Kind == "LogAppEvent" && e.Name == "level");
        Assert.Contains(Analytics.Sent, e => e.Kind == "CustomEvent" && e.Name == "level");
    }

    [Fact]
    public void UnderACommaDecimalLocaleTheSettingsAreReadAsWritten() {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Restart reads the settings again under a culture whose decimal separator is a comma.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try {
            Restart();
            List<AdNetwork> networks = AdsManager.Instance.networks;
            // 0.7 for the three tracking networks and 1 for the rest, as written in the settings.
            Assert.Equal(new[] { 0.7f, 1f, 0.7f, 1f, 1f, 0.7f }, networks.Select(n => n._revenueMultiplier));
            networks[0].TrackPurchase("coins", 2f, "USD");
            // The revenue is written with a point even under de-DE.
            Assert.Equal("1.4", AppsFlyer.Tracked.Single(e => e.Name == "af_purchase").Values["af_revenue"]);
        } finally {
            // Restored even when an assertion fails, so later tests run under the usual culture.
            CultureInfo.CurrentCulture = culture;
        }
    }
}
