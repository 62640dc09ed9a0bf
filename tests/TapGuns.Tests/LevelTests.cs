/*
 * Plays scene 2 through the host's commands (touch, release and frame steps), then reads what the
 * game exposes: UI labels, the log of sounds and native calls, DataManager fields and the gun's
 * rigidbody. Several tests set dm fields before "scene 2" because the level reads the saved level,
 * tutorial flag, gun and skin when it loads. The Tap and Place helpers end with frame steps, so
 * updates and physics run before the asserts read state. Restart inside a test checks what the
 * prefs folder keeps.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// A level played from scene 2 with fingers and frames, and the first level's tutorial.
public class LevelTests : GameTest {
    /// <summary>
    /// Looked up on every use, because each level load creates its own gun.
    /// </summary>
    Gun gun => Find<Gun>();

    /// <summary>
    /// Each tap is a touch, a release and one frame step, so Tap(7) also advances seven frames.
    /// </summary>
    void Tap(int times = 1) {
        for (int i = 0; i < times; i++) {
            Run("touch", "release", "frames 1");
        }
    }

    /// <summary>
    /// Steps one frame at a time until the tutorial's button label appears, capped at 300 frames so
    /// a button that never shows ends the wait instead of hanging the test.
    /// </summary>
    void WaitForTutorButton() {
        for (int i = 0; i < 300 && Label("TutorTapText") == null; i++) {
            Run("frames 1");
        }
    }

    // Taps whenever the tutorial's button shows (the first level's player) until the level is won or lost.
    bool PlayTutorLevel() {
        // The 3000-frame cap bounds a level that never ends; on an iteration where the button
        // shows, the tap replaces the frame step.
        for (int f = 0; f < 3000 && !Logged("[sound] win") && !Logged("[sound] gameover"); f++) {
            Run(Label("TutorTapText") != null ? new[] { "touch", "release" } : new[] { "frames 1" });
        }
        // True only for a win; a logged gameover or hitting the cap gives false.
        return Logged("[sound] win");
    }

    [Fact]
    public void TheFirstLevelPlayedToTheExitIsWonAndItsCoinsReachTheWalletOnce() {
        Run("scene 2", "frames 60");
        Assert.True(PlayTutorLevel());
        // The level number has advanced, but the coins still sit in levelCoins and the wallet
        // stays at 0 until the result screen hands them over.
        Assert.Equal(1, dm.curLevel);
        Assert.True(dm.levelCoins > 0);
        Assert.Equal(0, dm.curCoins);
        Assert.True(Logged("[edu.Ka] showKds native 16"));
        Assert.False(dm.showTutor);
        Assert.True(dm.firstTutorCompleted);
        Assert.Equal(1f, Time.timeScale);

        // After 90 more frames the menu title shows and curCoins equals levelCoins, not twice it,
        // so the coins were added exactly once.
        Run("frames 90");
        Assert.NotNull(Label("Title"));
        Assert.Equal(dm.levelCoins, dm.curCoins);
        Assert.Equal(dm.curCoins.ToString(), Label("CoinsText"));
        int coins = dm.curCoins;
        // The same prefs folder on a new start must give back the same wallet.
        Restart();
        Assert.Equal(coins, dm.curCoins);
    }

    [Fact]
    public void TheLevelComesFromTheSavedNumberAndItsRange() {
        // The tutorial is off, so scene 2 loads a plain level for the saved number.
        dm.showTutor = false;
        // Sets the saved number, clears the log and loads the level, then joins the first "a - b -
        // c" line with the first "section - " line so the section choice is compared too.
        string Level(int saved) {
            dm.curLevel = saved;
            log.Clear();
            Run("scene 2");
            return log.Find(l => Regex.IsMatch(l, @"^\d+ - \d+ - \d+$")) + " " + log.Find(l => l.StartsWith("section - "));
        }
        // The third number is the saved number plus one up to 80: 0 gives 1, 19 gives 20, 79 gives
        // 80. From 80 on it is one of 21, 41, 61 or 81.
        Assert.StartsWith("7 - 0 - 1 ", Level(0));
        string sixth = Level(5);
        Assert.StartsWith("10 - 1 - 6 ", sixth);
        Assert.StartsWith("12 - 2 - 20 ", Level(19));
        Assert.StartsWith("17 - 3 - 80 ", Level(79));
        Assert.Matches(@"^17 - 3 - (21|41|61|81) ", Level(80));
        string past = Level(200);
        Assert.Matches(@"^17 - 3 - (21|41|61|81) ", past);
        // Loading the same saved number again gives the same text, section included, so the choice
        // repeats for a given level.
        Assert.Equal(sixth, Level(5));
        Assert.Equal(past, Level(200));

        // The arena may come twice in a row, never three times.
        int[] arenas = new int[6];
        // curArenaTheSame must be true exactly when the index repeats the previous one.
        for (int i = 0; i < 6; i++) {
            int last = dm.curArenaIndex;
            Run("scene 2");
            arenas[i] = dm.curArenaIndex;
            Assert.Equal(last == arenas[i], dm.curArenaTheSame);
            Assert.False(i > 1 && arenas[i] == arenas[i - 1] && arenas[i] == arenas[i - 2]);
        }
    }

    [Fact]
    public void ATouchFiresAndThrowsTheGunHoldingRefiresAndAnEmptyGunOnlyClicks() {
        dm.showTutor = false;
        Run("scene 2", "frames 60", "touch");
        // The touch alone fires one shot: 9 bullets become 8.
        Assert.Equal("8/9", Label("BulletsText"));
        // The curtain must be stretched to the full screen: anchors at the corners and no size
        // delta.
        RectTransform curtain = (RectTransform)GameObject.Find("SplashCurtain").transform;
        Assert.Equal(Vector2.zero, curtain.anchorMin);
        Assert.Equal(Vector2.one, curtain.anchorMax);
        Assert.Equal(Vector2.zero, curtain.sizeDelta);
        Assert.True(Logged("[sound] shoot 0"));
        Assert.NotNull(GameObject.Find("Shell_1"));
        Run("frames 5");
        // Five frames later the gun has been thrown upward and is spinning.
        Assert.True(gun.rb.velocity.y > 5);
        Assert.NotEqual(0f, gun.rb.angularVelocity.z);
        // With the touch still held, the count is 8 after 55 frames and 7 after 70, so the refire
        // lands between those two frames.
        Run("frames 50");
        Assert.Equal("8/9", Label("BulletsText"));
        Run("frames 15");
        Assert.Equal("7/9", Label("BulletsText"));

        // From 7 bullets, seven taps leave 0/9.
        Run("release", "frames 1");
        Tap(7);
        Assert.Equal("0/9", Label("BulletsText"));
        // Nine shots in all: the touch, the held refire and seven taps. The extra tap on an empty
        // gun adds no shot sound.
        int shots = log.FindAll(l => l == "[sound] shoot 0").Count;
        Tap();
        Assert.Equal(9, shots);
        Assert.Equal(shots, log.FindAll(l => l == "[sound] shoot 0").Count);
        Assert.True(Logged("[sound] empty"));
        // The empty gun turns red.
        Assert.Equal(new Color(1.0f, 0.3f, 0.3f), gun.material.color);
        Assert.Equal("0/9", Label("BulletsText"));
    }

    // The level's own pick-ups, as the sections place them, put where the gun is.
    T Meet<T>(T prefab) where T : Component {
        // Places a fresh copy of the prefab, so the same prefab can be met again.
        return Place(Object.Instantiate(prefab));
    }

    /// <summary>
    /// Two frame steps let physics register the overlap before the caller checks the result.
    /// </summary>
    T Place<T>(T obj) where T : Component {
        obj.transform.position = gun.transform.position;
        Run("frames 2");
        return obj;
    }

    [Fact]
    public void PickUpsActWhenTheGunMeetsThem() {
        dm.showTutor = false;
        Run("scene 2", "frames 60");
        Tap(3);
        Assert.Equal("6/9", Label("BulletsText"));
        // A bullet pick-up is used up when met, so its object goes inactive.
        Assert.False(Meet(GameAssets.Maps.bullet).gameObject.activeSelf);
        Tap();
        // From 6, the pick-up and one shot leave 8.
        Assert.Equal("8/9", Label("BulletsText"));
        Meet(GameAssets.Maps.bullet);
        Meet(GameAssets.Maps.bullet);
        Tap();
        // Two more pick-ups and a tap show 9/9, never more than nine.
        Assert.Equal("9/9", Label("BulletsText"));

        Assert.False(Meet(GameAssets.Maps.coin).gameObject.activeSelf);
        Meet(GameAssets.Maps.coin);
        Assert.Null(GameObject.Find("StarOn_1"));
        Assert.False(Meet(GameAssets.Maps.star).gameObject.activeSelf);
        // The first star pick-up lights the first star on the HUD.
        Assert.NotNull(GameObject.Find("StarOn_1"));
        Assert.True(Logged("[sound] star 1"));

        gun.rb.velocity = Vector3.zero;
        Jumper jumper = Object.Instantiate(GameAssets.Maps.jumper);
        // Activated by hand, because the test creates this jumper itself.
        jumper.Activate();
        Place(jumper);
        // Meeting the jumper throws the gun upward at more than 8.
        Assert.True(gun.rb.velocity.y > 8);
        gun.rb.velocity = Vector3.zero;
        // Moved away for a frame and met again, the jumper gives no second boost.
        jumper.transform.position = new Vector3(0, -50, 0);
        Run("frames 1");
        Place(jumper);
        Assert.True(gun.rb.velocity.y < 1);

        Meet(GameAssets.Maps.exit.transform);
        // Meeting the exit ends the level: the two coins and one star met earlier are counted and
        // the level number advances.
        Assert.Equal(2, dm.levelCoins);
        Assert.Equal(1, dm.levelStars);
        Assert.Equal(1, dm.curLevel);
    }

    [Fact]
    public void TheTutorialUsesTheFirstGunSlowsAtTheAngleAndEndsAfterItsTaps() {
        // A different gun and skin are chosen, yet the tutorial loads the first gun with its first
        // skin.
        dm.curGun = 3;
        dm.curSkin = 2;
        Run("scene 2", "frames 60");
        Assert.Equal("Glock", gun.material.name);
        Assert.Equal("Glock_skin_0", gun.material.mainTexture.name);
        Run("touch", "frames 30");
        // While the touch is held, the tutorial shows no bullet count; the release fires.
        Assert.Equal("", Label("BulletsText"));
        Run("release");
        Assert.Equal("8/9", Label("BulletsText"));
        WaitForTutorButton();
        // At the tutorial's angle the game slows to 0.02 and the gun points between 250 and 290
        // degrees.
        Assert.Equal(0.02f, Time.timeScale);
        Assert.InRange(gun.transform.eulerAngles.z, 250f, 290f);
        // The tap fires and restores normal speed, but on the first level one tap does not end the
        // tutorial.
        Run("touch", "release");
        Assert.Equal("7/9", Label("BulletsText"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(GameController.GameState.Tutorial, GameController.instance.gState);

        // Past the first level the tutorial ends after one counted tap; then touches fire through the game.
        dm.curLevel = 2;
        // Set before Restart, so the new start is past the first level.
        Restart();
        Run("scene 2", "frames 60", "touch", "release");
        WaitForTutorButton();
        // One counted tap ends the tutorial here: the state is Playing and the button is gone.
        Run("touch", "release", "frames 1");
        Assert.Equal(GameController.GameState.Playing, GameController.instance.gState);
        Assert.Null(Label("TutorTapText"));
        Run("touch");
        Assert.Equal("6/9", Label("BulletsText"));
        // showTutor stays set after this level's tutorial.
        Assert.True(dm.showTutor);
    }
}
