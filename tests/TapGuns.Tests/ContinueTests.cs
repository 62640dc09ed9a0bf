/*
 * Plays scene 2 until the gun falls below the screen, then tests each way out of the continue
 * popup: buying with coins, a rewarded video, the countdown to the menu, close, home and restart.
 * Fall sets coins and turns off the tutorial before loading the level. FallAgain waits for the
 * next "[sound] gameover" line, not for a fixed time, so it also works for a second fall in the
 * same level. Restart between cases gives each scenario a fresh process.
 */
using UnityEngine;
using Xunit;

// The continue popup after a fall, in scene 2 after the first level's tutorial.
public class ContinueTests : GameTest {
    /// <summary>
    /// Looked up again on each use; after a fall no Gun is found and the tests assert null.
    /// </summary>
    Gun gun => Find<Gun>();

    // One shot up from the start, then no more taps: the gun falls below the screen and the popup comes in.
    void Fall(int coins) {
        // The tutorial is turned off so the first tap fires a normal shot.
        dm.showTutor = false;
        dm.curCoins = coins;
        Run("scene 2", "frames 60", "touch", "release");
        FallAgain();
    }

    void FallAgain() {
        // Counts the game-over sounds already logged, then steps 10 frames at a time (at most 1000
        // frames) until one more appears; the last 60 frames let the popup settle.
        int falls = log.FindAll(l => l == "[sound] gameover").Count;
        for (int i = 0; i < 100 && log.FindAll(l => l == "[sound] gameover").Count == falls; i++) {
            Run("frames 10");
        }
        Run("frames 60");
    }

    // A new process on a device that has had no ad fill since it started: no network holds a video.
    void RestartWithoutFill() {
        Restart();
        // Fill is turned off between Restart and Program.Start, so the ad networks' first loads
        // find no fill.
        AdFill.Available = false;
        Program.Start(folder);
    }

    [Fact]
    public void AFallOpensThePopupAndBuyingBringsTheGunBackToPlayOn() {
        Fall(120);
        Assert.Null(gun);
        Assert.Equal("50", Label("ContinueCostText"));
        Assert.Equal(Vector2.zero, ((RectTransform)GameObject.Find("ContinuePanel").transform).anchoredPosition);

        Run("click ContinueController.Buy", "frames 30");
        // 120 coins minus the continue cost of 50 leaves 70.
        Assert.Equal(70, dm.curCoins);
        Assert.Equal("70", Label("CoinsText"));
        Assert.Equal(GameController.GameState.Playing, GameController.instance.gState);
        // Revived at the camera's height, compared to one decimal place.
        Assert.Equal(Camera.main.transform.position.y, gun.transform.position.y, 1);
        float y = gun.transform.position.y;
        Run("touch", "release", "frames 30");
        // One bullet spent after the revival out of 9 gives "8/9".
        Assert.Equal("8/9", Label("BulletsText"));
        Assert.True(gun.transform.position.y > y + 2);
    }

    // Held still after a revival, the gun sees one thrower's warnings: at most three in 24 s.
    [Fact]
    public void ARevivalKeepsOneStoneThrower() {
        Fall(120);
        Run("click ContinueController.Buy", "frames 30", "touch", "release");
        // Making the body kinematic holds the gun in place, so only the warnings are measured.
        gun.rb.isKinematic = true;
        int warnings = 0;
        // 1440 frames make the 24 s of the comment at 60 frames a second; each frame where the
        // GiraText label goes from absent to present counts as one warning.
        for (int i = 0; i < 1440; i++) {
            bool shown = Label("GiraText") != null;
            Run("frames 1");
            warnings += !shown && Label("GiraText") != null ? 1 : 0;
        }
        Assert.InRange(warnings, 1, 3);
    }

    [Fact]
    public void TheCountdownGoesToTheMenuUnlessTooFewCoinsStopIt() {
        // 20 coins are below the cost of 50, so buying cannot succeed.
        Fall(20);
        Run("frames 300");
        Assert.True(Logged("[sound] defeat"));
        Run("frames 60");
        Assert.NotNull(Label("Title"));

        // Too few coins: the coins screen stops the countdown, and closing it starts the countdown again.
        Restart();
        Fall(20);
        // The failed buy opens the coins screen, and 600 frames pass without the defeat sound, so
        // the countdown is held.
        Run("click ContinueController.Buy", "frames 600");
        Assert.Equal("COINS", Label("Text"));
        Assert.Equal(20, dm.curCoins);
        Assert.False(Logged("[sound] defeat"));
        Assert.Equal(GameController.GameState.GameOver, GameController.instance.gState);
        // Defeat comes only after more than 300 frames once the screen is closed, so the countdown
        // starts over rather than resuming where it stopped.
        Run("click UIGameController.CloseCoins", "frames 300");
        Assert.Null(Label("Text"));
        Assert.False(Logged("[sound] defeat"));
        Run("frames 40");
        Assert.True(Logged("[sound] defeat"));
    }

    [Fact]
    public void AVideoRevivesForFreeAndWithNoneThePopupOpensAgain() {
        Fall(120);
        Run("click ContinueController.WatchAD", "frames 30");
        Assert.True(Logged("rewarded video ca-app-pub-0000000000000000/0000000002 shown, watched and closed"));
        // The video revival costs nothing: coins stay at 120.
        Assert.Equal(120, dm.curCoins);
        Assert.Equal(GameController.GameState.Playing, GameController.instance.gState);
        Run("touch", "release");
        Assert.Equal("8/9", Label("BulletsText"));

        RestartWithoutFill();
        Fall(120);
        // Without fill the small cost label is gone and the cost appears in the big label instead.
        Assert.Null(Label("ContinueCostText"));
        Assert.Equal("50", Label("ContinueCostBigText"));
        // Pressing WatchAD with no video loaded changes nothing: no video plays, the gun stays
        // gone and the state stays GameOver.
        Run("frames 150", "click ContinueController.WatchAD", "frames 30");
        Assert.False(Logged("shown, watched"));
        Assert.Null(gun);
        Assert.Equal(GameController.GameState.GameOver, GameController.instance.gState);
        Assert.Equal("50", Label("ContinueCostBigText"));
        Run("frames 300");
        Assert.True(Logged("[sound] defeat"));
        Assert.Equal(120, dm.curCoins);
    }

    [Fact]
    public void ASecondFallClosesAtOnceAndCloseAndHomeGoToTheMenu() {
        Fall(120);
        Run("click ContinueController.Buy", "frames 30", "touch", "release");
        // A second fall after a revival goes straight to defeat and the menu with no popup, and
        // the 70 coins stay.
        FallAgain();
        Assert.True(Logged("[sound] defeat"));
        Assert.NotNull(Label("Title"));
        Assert.Equal(70, dm.curCoins);

        Restart();
        Fall(120);
        Run("click ContinueController.ClosePressed", "frames 90");
        // Closing the popup requests interstitial 13 before the menu.
        Assert.True(Logged("[edu.Ka] showKds interstitial 13"));
        Assert.NotNull(Label("Title"));

        Restart();
        Fall(120);
        Run("click ContinueController.HomePressed", "frames 120");
        Assert.True(Logged("[sound] defeat"));
        Assert.NotNull(Label("Title"));
    }

    [Fact]
    public void RestartLoadsTheLevelAgainWithItsOwnPopup() {
        Fall(0);
        GameController first = GameController.instance;
        log.Clear();
        // The restart is checked by the exact "7 - 0 - 1" log line, a new GameController and the
        // Playing state.
        Run("click ContinueController.RestartPressed", "frames 60");
        Assert.True(Logged("7 - 0 - 1"));
        Assert.Null(Label("Title"));
        Assert.NotSame(first, Find<GameController>());
        Assert.Equal(GameController.GameState.Playing, Find<GameController>().gState);

        Run("touch", "release");
        FallAgain();
        // The reloaded level's first fall opens the popup again, with no defeat, rather than being
        // treated as a second fall.
        Assert.Equal(Vector2.zero, ((RectTransform)GameObject.Find("ContinuePanel").transform).anchoredPosition);
        Assert.False(Logged("[sound] defeat"));
    }
}
