/*
 * A first start has the tutorial on, and a held touch in scene 2 fires one shot, leaving 8 of 9.
 */
using Xunit;

public class SmokeTests : GameTest {
    [Fact]
    public void FirstStartReadiesTheGameAndTheTutorialFiresOnATap() {
        Assert.True(dm.firstTimeRun);
        Assert.True(dm.showTutor);
        Run("scene 2", "frames 120", "touch", "frames 30", "release", "frames 60");
        Assert.True(Logged("[sound] shoot"));
        Assert.Equal("8/9", Label("BulletsText"));
    }
}
