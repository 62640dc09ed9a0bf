/*
 * Creates the game scene's objects in code and links them together. Build makes the camera rig, a
 * set of inactive effect objects, the level generator and the canvas with its UI controllers. It
 * adds GameController last, passing it nearly all of these along with GameAssets' data. The first
 * GameAssets property read triggers its one-time Load. Each object must exist before it is handed
 * to another, so the tutor comes before its tap button listener, the continue controller and
 * pop-up screens come before they are set on UIGameController, and everything comes before
 * GameController.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Scene 2 ("game") as its scene file holds it: the camera rig, the game's controllers and their serialized
// references, the effects and the UI.
public static class GameScene {
    /// <summary>
    /// The object is parented with worldPositionStays false, so it keeps local layout values. It is
    /// then set active or inactive. A null parent leaves it at the scene root.
    /// </summary>
    static GameObject Ui(string name, Transform parent, bool active = true) {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, Transform parent, string text, bool active = true) {
        Text t = Ui(name, parent, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image Picture(string name, Transform parent, bool active = true) {
        return Ui(name, parent, active).AddComponent<Image>();
    }

    /// <summary>
    /// Returns the RectTransform so callers can position and size the button. No click listener is
    /// attached here.
    /// </summary>
    static RectTransform Btn(string name, Transform parent) {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        return (RectTransform)go.transform;
    }

    /// <summary>
    /// Names are numbered from 1, so Many("Shell", 6, …) makes Shell_1 through Shell_6, all
    /// inactive. Single effects call it with a count of 1 and take element [0].
    /// </summary>
    static GameObject[] Many(string name, int count, Transform parent) {
        GameObject[] gos = new GameObject[count];
        for (int i = 0; i < count; i++) {
            gos[i] = SceneKit.Go(name + "_" + (i + 1), parent);
            gos[i].SetActive(false);
        }
        return gos;
    }

    public static void Build() {
        // Reading Sections here is the first GameAssets access in Build, so the asset load happens
        // before anything below.
        Sections sections = GameAssets.Sections;

        GameObject rig = SceneKit.Go("CameraRig");
        // The rig sits at z = -cameraOffsetZ; an offset of 12 puts it at z = -12. The camera is a
        // child at the rig's origin, tagged MainCamera so Camera.main finds it.
        rig.transform.position = new Vector3(0, 0, -sections.cameraOffsetZ);
        GameObject cam = SceneKit.Go("Main Camera", rig.transform);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();

        GameObject fx = SceneKit.Go("FX");
        GameObject[] shells = Many("Shell", 6, fx.transform);
        GameObject[] bulletsFX = Many("BulletFX", 3, fx.transform);
        GameObject[] coinsFX = Many("CoinFX", 4, fx.transform);
        GameObject starFX = Many("StarFX", 1, fx.transform)[0];
        GameObject confettiFX = Many("ConfettiFX", 1, fx.transform)[0];
        GameObject gilza = Many("Gilza", 1, fx.transform)[0];
        GameObject proj = SceneKit.Go("GunShadow", fx.transform);
        SpriteRenderer sprTest = SceneKit.Go("SprTest", fx.transform).AddComponent<SpriteRenderer>();

        LevelGenerator lg = SceneKit.Add<LevelGenerator>(SceneKit.Go("LevelGenerator"), "maps", GameAssets.Maps,
            "levelFinish", GameAssets.ExitMat, "finishColor", Color.green);
        ScreenShotScript screenShot = SceneKit.Go("ScreenShot").AddComponent<ScreenShotScript>();

        GameObject canvas = Ui("GameCanvas", null);
        Text coinsText = Label("CoinsText", canvas.transform, "0");
        Text bulletsText = Label("BulletsText", canvas.transform, "");
        // All three star images start inactive.
        GameObject[] stars = new GameObject[3];
        for (int i = 0; i < 3; i++) {
            stars[i] = Picture("StarOn_" + (i + 1), canvas.transform, false).gameObject;
        }
        GameObject hand = Picture("HandTutor", canvas.transform).gameObject;
        Label("HandTutorText", hand.transform, "TAP TO SHOOT");
        Image closer = Picture("Closer", canvas.transform, false);
        UIGameController ugc = SceneKit.Add<UIGameController>(canvas, "coinsText", coinsText, "bulletsText", bulletsText, "stars", stars,
            "handTutor", hand, "closer", closer);

        GameObject gunBulletsGO = Ui("GunBullets", canvas.transform);
        // The bullets node and the tutor node both start inactive under their controllers'
        // objects.
        GameObject gunBulletsNode = Ui("GunBulletsNode", gunBulletsGO.transform, false);
        GameBulletsScript gunBullets = SceneKit.Add<GameBulletsScript>(gunBulletsGO, "node", gunBulletsNode,
            "countText", Label("GunBulletsText", gunBulletsNode.transform, ""));

        GameObject giraGO = Ui("GiraNotif", canvas.transform);
        Image giraIcon = Picture("GiraIcon", giraGO.transform, false);
        Label("GiraText", giraIcon.transform, "STONE!");
        GiraNotif giraNotif = SceneKit.Add<GiraNotif>(giraGO, "icon", giraIcon.rectTransform);

        GameObject tutorGO = Ui("Tutor", canvas.transform);
        GameObject tutorNode = Ui("TutorNode", tutorGO.transform, false);
        RectTransform tapBtn = Btn("TutorTapBtn", tutorNode.transform);
        Label("TutorTapText", tapBtn, "TAP");
        Text tutorText = Label("TutorText", tutorGO.transform, "TAP WHEN THE GUN POINTS DOWN", false);
        TutorController tutor = SceneKit.Add<TutorController>(tutorGO, "rooms", GameAssets.Rooms, "tutorNode", tutorNode,
            "tutorText", tutorText.gameObject);
        // The tutor controller is disabled at build time, and the tutor text starts hidden.
        tutor.enabled = false;
        // The tap button is centred and sized to the screen as measured at build time, so a tap
        // anywhere hits it and calls TutorPressed.
        tapBtn.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        tapBtn.sizeDelta = new Vector2(Screen.width, Screen.height);
        tapBtn.GetComponent<Button>().onClick.AddListener(tutor.TutorPressed);

        GameObject contGO = Ui("Continue", canvas.transform);
        RectTransform panel = (RectTransform)Ui("ContinuePanel", contGO.transform).transform;
        // The continue panel starts 2500 units to the left. Its buttons are placed relative to it:
        // buy, big buy and watch in a row 200 apart at y -300, and the no button below at y -500.
        panel.anchoredPosition = new Vector2(-2500, 0);
        RectTransform buy = Btn("BuyBtn", panel), buyBig = Btn("BuyBigBtn", panel), watch = Btn("WatchBtn", panel), no = Btn("NoBtn", panel);
        buy.anchoredPosition = new Vector2(-200, -300);
        buyBig.anchoredPosition = new Vector2(0, -300);
        watch.anchoredPosition = new Vector2(200, -300);
        no.anchoredPosition = new Vector2(0, -500);
        ContinueController cc = SceneKit.Add<ContinueController>(contGO, "rt", panel,
            "continueCostText", Label("ContinueCostText", buy, ""), "continueCostBigText", Label("ContinueCostBigText", buyBig, ""),
            "closerImage", Picture("ContinueTimer", panel), "glitchImage", Picture("ContinueGlitch", panel),
            "buyBtnRT", buy, "buyBigBtnRT", buyBig, "watchBtnRT", watch, "noBtnRT", no,
            "coinsGO", Ui("ContinueCoins", panel, false), "starsGO", Ui("ContinueStars", panel));

        // The coins screen, opened when there are too few coins to revive, and the membership screen.
        GameObject coins = Ui("CoinsScreen", canvas.transform, false);
        UIPopUpScript popUp = SceneKit.Add<UIPopUpScript>(coins, "ease", DG.Tweening.Ease.OutBack, "withSound", true);
        Label("Text", coins.transform, "COINS");
        // The close button calls back into UIGameController, which already exists because it was
        // added before these screens.
        Btn("CloseBtn", coins.transform).GetComponent<Button>().onClick.AddListener(ugc.CloseCoins);
        GameObject member = Ui("MembershipScreen", canvas.transform, false);
        MembershipScript membership = member.AddComponent<MembershipScript>();
        SceneKit.Add<NodeScaleOpenScript>(Ui("Panel", member.transform));
        Label("MembershipText", member.transform, "MEMBERSHIP");
        Btn("CloseBtn", member.transform).GetComponent<Button>().onClick.AddListener(membership.Close);
        // These references are set after creation because UIGameController was added before the
        // screens and the continue controller existed.
        SceneKit.Set(ugc, "coinsScreen", popUp, "membershipScreenGO", member, "cc", cc);

        // One EventSystem serves the scene's UI.
        SceneKit.Go("EventSystem").AddComponent<EventSystem>();

        // Added last so every reference passed to it, scene objects and GameAssets data alike,
        // already exists.
        SceneKit.Add<GameController>(SceneKit.Go("GameController"), "tutorController", tutor,
            "sections", sections, "guns", GameAssets.Guns, "rooms", GameAssets.Rooms, "lg", lg, "cc", cc,
            "cameraTR", rig.transform, "shells", shells, "starFX", starFX, "bulletsFX", bulletsFX, "coinsFX", coinsFX,
            "confettiFX", confettiFX, "screenShot", screenShot, "proj", proj.transform, "projMat", GameAssets.ProjMat,
            "gilza", gilza, "sprTest", sprTest, "gunBullets", gunBullets, "stonePrefab", GameAssets.Stone, "giraNotif", giraNotif);
    }
}
