/*
 * Checks menu tweens by sampling anchored positions after set frame counts, pop-up scaling and
 * sounds, the device helper classes called by name through Program.Click, and editor tools added
 * to objects built with SceneKit. The motion test reads the host as stepping 1/60 s per frame: 10
 * frames fall inside a 0.25 s delay, 30 frames reach halfway through a 0.5 s tween, and 50 frames
 * pass its end. Near allows up to one unit of error in a position.
 */
using System.Linq;
using DG.Tweening;
using ELBELIA;
using UnityEngine;
using Xunit;

// UI motion on the menu, and the editor tools made on an object as the editor would.
public class UiToolsTests : GameTest {
    /// <summary>
    /// First throws when no node has that name.
    /// </summary>
    static RectTransform Node(string name) {
        return EngineHost.FindAll<RectTransform>().First(r => r.name == name);
    }

    static void Near(Vector2 expected, Vector2 actual) {
        Assert.True((expected - actual).magnitude < 1f, "expected " + expected + ", was " + actual);
    }

    [Fact]
    public void TheStartScreenMovesInAndComesBackWithItsTag() {
        Run("frames 40");
        // After 40 frames every start-screen node has reached its resting place.
        Near(new Vector2(0f, 500f), Node("Title").anchoredPosition);
        Near(new Vector2(-300f, -600f), Node("GunsBtn").anchoredPosition);
        Near(new Vector2(300f, -600f), Node("ChestBtn").anchoredPosition);
        Near(new Vector2(0f, 860f), Node("TopBar").anchoredPosition);

        // Back from the shop: only the Start groups play again.
        Run("click StartCanvasController.OpenShop", "click StartCanvasController.BackToMain");
        // Right after returning, the title is back at its start, 400 units above its rest.
        Near(new Vector2(0f, 900f), Node("Title").anchoredPosition);
        Run("frames 40");
        Near(new Vector2(0f, 500f), Node("Title").anchoredPosition);
        Near(new Vector2(0f, 860f), Node("TopBar").anchoredPosition);
    }

    // FromOffset, AddOffset and ToOffset, each with its own ease, 0.25 s delay and 0.5 s speed.
    [Fact]
    public void EachMotionTypeMovesItsNodeWithItsSpeedDelayAndEase() {
        UIAnimController.AnimType[] types = { UIAnimController.AnimType.FromOffset, UIAnimController.AnimType.AddOffset, UIAnimController.AnimType.ToOffset };
        Ease[] eases = { Ease.Linear, Ease.OutSine, Ease.InSine };
        UINode[] nodes = new UINode[3];
        for (int i = 0; i < 3; i++) {
            RectTransform rt = SceneKit.Go("Node" + i).AddComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(100f, 0f);
            // Each node rests at (100, 0) with offset (0, 200); only the type and ease differ.
            nodes[i] = new UINode { node = rt, type = types[i], offsetPos = new Vector2(0f, 200f), speed = 0.5f, delay = 0.25f, ease = eases[i] };
        }
        // The nodes are set on the controller's AnimNodes field by name; autoPlay starts them
        // without a call.
        SceneKit.Add<UIAnimController>(SceneKit.Go("Anim"), "AnimNodes", new AnimNode[] { new AnimNode { autoPlay = true, nodes = nodes } });

        // At 10 frames, about 0.17 s, every node is still in its delay. FromOffset already sits at
        // rest plus offset, while the other two have not moved.
        Run("frames 10");
        Near(new Vector2(100f, 200f), nodes[0].node.anchoredPosition);
        Near(new Vector2(100f, 0f), nodes[1].node.anchoredPosition);
        Near(new Vector2(100f, 0f), nodes[2].node.anchoredPosition);

        // At 30 frames the tweens are halfway through. Linear moves FromOffset from y 200 to 100;
        // OutSine gives AddOffset y 141; InSine moves ToOffset about 29% of the way from (100, 0)
        // to (0, 200), to about (71, 59).
        Run("frames 20");
        float outSine = Mathf.Sin(Mathf.PI / 4f), inSine = 1f - Mathf.Cos(Mathf.PI / 4f);
        Near(new Vector2(100f, 100f), nodes[0].node.anchoredPosition);
        Near(new Vector2(100f, 200f * outSine), nodes[1].node.anchoredPosition);
        Near(new Vector2(100f - 100f * inSine, 200f * inSine), nodes[2].node.anchoredPosition);

        // At 50 frames, 0.83 s, every tween is past its 0.75 s end: FromOffset is back at rest,
        // AddOffset sits at rest plus offset and ToOffset at the offset itself.
        Run("frames 20");
        Near(new Vector2(100f, 0f), nodes[0].node.anchoredPosition);
        Near(new Vector2(100f, 200f), nodes[1].node.anchoredPosition);
        Near(new Vector2(0f, 200f), nodes[2].node.anchoredPosition);
    }

    [Fact]
    public void PopUpsGrowWithTheirSoundsAndTheMembershipScreenCancelsTheAds() {
        Run("click StartCanvasController.OpenCoins");
        Transform coins = Node("CoinsScreen");
        Assert.True(Logged("[sound] popup up"));
        // A pop-up opens below full scale and grows.
        Assert.InRange(coins.localScale.x, 0.9f, 0.99f);
        // The close button plays its sound, and closing hides the screen.
        Run("frames 30", "click UIPopUpScript.BtnSound", "click UIPopUpScript.CloseNode");
        Assert.Equal(Vector3.one, coins.localScale);
        Assert.True(Logged("[sound] play"));
        Assert.True(Logged("[sound] popup down"));
        Assert.False(coins.gameObject.activeSelf);

        // A player past the tutorial comes back for the second time: the membership screen opens.
        AdsManager.Instance.ShowBanner();
        dm.showTutor = false;
        // Two rounds of lost and regained focus, past the tutorial, open the membership panel, and
        // the banner shown before is removed.
        Run("focus off", "focus on", "focus off", "focus on");
        Transform panel = Node("Panel");
        Assert.InRange(panel.localScale.x, 0.9f, 0.99f);
        Assert.True(Logged("[AdMob] banner ca-app-pub-0000000000000000/0000000003 removed"));
        Run("frames 30");
        Assert.Equal(Vector3.one, panel.localScale);
    }

    [Fact]
    public void TheDeviceHelpersAnswerThroughTheirJavaClassesInEitherScene() {
        // The helpers answer on the menu scene and again after loading scene 2.
        Assert.Equal(3f, Program.Click("HMDeviceInfo.get_screenScaleFactor", null));
        Run("scene 2");
        Assert.Equal(true, Program.Click("HMNotifications.ResetAppIconBadge", null));
        Assert.True(Logged("ResetAppIconBadge activity: com.unity3d.player.UnityPlayerActivity"));
        Assert.True(Logged("[HMNotifications] app icon badge cleared"));
    }

    [Fact]
    public void TheEditorToolsLogASectionSetAGunsCentreAndDrawLines() {
        // The section reader gets a section asset and logs its parsed text on the first frame.
        SceneKit.Add<SectionReader>(SceneKit.Go("SectionReader"), "section", Resources.Load<TextAsset>("Sections/1a"));
        Gun gun = Object.Instantiate(GameAssets.Guns.guns[0].gun);
        GameObject go = SceneKit.Go("ShowRBCentr");
        // The tool stands 0.3 right of and 0.1 above the gun.
        go.transform.position = gun.transform.position + new Vector3(0.3f, 0.1f, 0f);
        ShowRBCentr tool = SceneKit.Add<ShowRBCentr>(go, "gun", gun);
        SceneKit.Add<TestScript>(SceneKit.Go("TestScript"));
        Run("frames 1");
        Assert.True(Logged("group 1\nheight 5\nstar 0 4"));

        Run("click ShowRBCentr.ShowCenterMass");
        // ShowCenterMass stores the gun's present centre of mass, (0, -0.15, 0).
        Assert.Equal(new Vector3(0f, -0.15f, 0f), (Vector3)SceneKit.Get(tool, "cm"));
        // SetCenterMass moves the centre of mass to the tool's position, and the gun's own field
        // matches it.
        Run("click ShowRBCentr.SetCenterMass");
        Assert.True((new Vector3(0.3f, 0.1f, 0f) - gun.rb.centerOfMass).magnitude < 1e-5f);
        Assert.Equal(gun.rb.centerOfMass, gun.centerOfMass);
        // Turned by 90 degrees, the gun's world centre still lands on the tool, so the offset is
        // converted into the gun's local space.
        gun.transform.eulerAngles = new Vector3(0f, 0f, 90f);
        Run("click ShowRBCentr.SetCenterMass");
        Assert.True((go.transform.position - gun.rb.worldCenterOfMass).magnitude < 1e-5f);

        // 360 lines of the normalised circle, squeezed in x and below; drawn for 100 s.
        Run("frames 60");
        // Unit-circle points are scaled: the x of 1 at index 90 ends at 0.5, and the y of -1 at
        // index 180 ends at -0.2.
        Assert.Equal(360, EngineHost.Lines.Count);
        Assert.True((new Vector3(0.5f, 0f, 0f) - EngineHost.Lines[90].end).magnitude < 1e-4f);
        Assert.True((new Vector3(0f, -0.2f, 0f) - EngineHost.Lines[180].end).magnitude < 1e-4f);
    }
}
