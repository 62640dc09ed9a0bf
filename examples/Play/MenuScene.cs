/*
 * Builds the menu scene in code. A scaled canvas holds a top bar, a start screen with entry
 * animations, a shop with the gun scroll and skin buttons, a free-chest screen, a coins pop-up and
 * a membership screen. References to all of them are handed to StartCanvasController at the end.
 * Every screen except the start screen starts inactive. Controllers are added before the buttons
 * that call them, because Btn registers listeners on instances that must already exist. Their
 * fields are filled afterwards with SceneKit.Set. The helpers at the bottom stack Image, Text or
 * Button onto a RectTransform object, and each image gets its own small blank sprite named after
 * its object.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Scene 1 ("start"), the menu: what its scene file holds, with blank art.
public static class MenuScene {
    public static void Build() {
        Guns guns = GameAssets.Guns;
        // gunCount fixes how many scroll items and page dots are built on each side.
        int gunCount = guns.guns.Length;

        // The canvas is in the world, 100 units a metre: HorizontalScroll turns finger pixels into canvas units by it.
        GameObject canvas = Ui("Canvas", null);
        canvas.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        // The event system and the in-app manager sit as separate root objects.
        SceneKit.Add<EventSystem>(SceneKit.Go("EventSystem"));
        SceneKit.Add<InAppManager>(SceneKit.Go("InAppManager"));
        StartCanvasController scc = canvas.AddComponent<StartCanvasController>();

        // Top bar: the coins, on every screen.
        GameObject topBar = Ui("TopBar", canvas.transform, new Vector2(0f, 1060f));
        Text coinsText = Label("CoinsText", topBar.transform, "0");

        // Start screen.
        GameObject start = Ui("StartScreen", canvas.transform);
        RectTransform title = Label("Title", start.transform, "Tap Guns", new Vector2(0f, 500f)).rectTransform;
        // The play, shop and chest buttons call StartCanvasController directly. gunsNotif is a red
        // marker on the shop button whose object is handed to the controller.
        Button playBtn = Btn("PlayBtn", start.transform, scc.Play, new Vector2(0f, -300f));
        Button shopBtn = Btn("GunsBtn", start.transform, scc.OpenShop, new Vector2(-700f, -600f));
        GameObject gunsNotif = Img("Notif", shopBtn.transform, Color.red).gameObject;
        Button chestBtn = Btn("ChestBtn", start.transform, scc.OpenChest, new Vector2(700f, -600f));
        // Each entry is built with autoPlay on and, through Node, a speed of 0.5 and delay of 0.1.
        // The title starts at y 500 with offset (0, 400). The shop and chest buttons start at x
        // ∓700 with offsets at x ∓300.
        SceneKit.Add<UIAnimController>(start, "AnimNodes", new AnimNode[] {
            Anim(UIAnimController.AnimNodeTag.Start, Node(title, UIAnimController.AnimType.FromOffset, new Vector2(0f, 400f), Ease.OutBack)),
            Anim(UIAnimController.AnimNodeTag.Start,
                Node(shopBtn.transform as RectTransform, UIAnimController.AnimType.ToOffset, new Vector2(-300f, -600f), Ease.OutSine),
                Node(chestBtn.transform as RectTransform, UIAnimController.AnimType.ToOffset, new Vector2(300f, -600f), Ease.OutSine)),
            Anim(UIAnimController.AnimNodeTag.Udefined, Node(topBar.transform as RectTransform, UIAnimController.AnimType.AddOffset, new Vector2(0f, -200f), Ease.OutSine))
        });

        // Shop screen: the guns' scroll and the skins.
        GameObject shop = Ui("ShopScreen", canvas.transform);
        // The shop is inactive until opened, so the OnEnable order described below applies on each
        // opening.
        shop.SetActive(false);
        Btn("BackBtn", shop.transform, scc.BackToMain, new Vector2(-420f, 800f));

        // The skins' controller before the scroll: on the shop's opening its OnEnable resets the buttons, then the scroll's shows the gun.
        GameObject gunUIGO = Ui("GunUIController", shop.transform, new Vector2(0f, -400f));
        GunUIController gunUI = gunUIGO.AddComponent<GunUIController>();
        GameObject scrollGO = Ui("HorizontalScroll", shop.transform, new Vector2(0f, 300f));
        GameObject mainNode = Ui("Guns", scrollGO.transform);
        // One scroll item per gun, named Gun0 upward, each scaling between 60 and 100 and offset
        // 300 towards the camera.
        for (int i = 0; i < gunCount; i++) {
            GameObject gun = SceneKit.Go("Gun" + i, mainNode.transform);
            SceneKit.Add<MeshFilter>(gun);
            SceneKit.Add<MeshRenderer>(gun);
            SceneKit.Add<GunScrollScript>(gun, "scaleFrom", 60f, "scaleTo", 100f, "posOffset", new Vector3(0f, 0f, -300f));
        }
        HorizontalScroll scroll = scrollGO.AddComponent<HorizontalScroll>();
        Button left = Btn("LeftArrow", scrollGO.transform, scroll.PrevItem, new Vector2(-450f, 0f));
        Button right = Btn("RightArrow", scrollGO.transform, scroll.NextItem, new Vector2(450f, 0f));
        // Each page-dot row gets gunCount dots, one per gun.
        SceneKit.Set(scroll, "mCanvasController", scc, "mainCanvas", canvas.transform, "mainNode", mainNode,
            "maxBounce", 200f, "horizontalOffset", 600, "nodeYPos", 0, "gunsSO", guns,
            "mainColorOff", new Color(0.3f, 0.3f, 0.3f), "toonColorOff", new Color(0.2f, 0.2f, 0.2f),
            "leftArrowBtn", left, "rightArrowBtn", right,
            "leftArrow", left.GetComponent<Image>(), "rightArrow", right.GetComponent<Image>(),
            "normalBtnColor", Color.white, "offBtnColor", new Color(1f, 1f, 1f, 0.3f),
            "circlesR", Circles("CirclesR", scrollGO.transform, gunCount, 1),
            "circlesL", Circles("CirclesL", scrollGO.transform, gunCount, -1));

        GameObject[] skinsBtn = new GameObject[6], notifs = new GameObject[6];
        Image[] locks = new Image[6], lockIcons = new Image[6], bgs = new Image[6], icons = new Image[6];
        Shadow[] shadows = new Shadow[6];
        // The six skin buttons sit 150 apart at x = -375 + 150·i, giving -375, -225, -75, 75, 225
        // and 375, centred on zero.
        for (int i = 0; i < 6; i++) {
            // Copying i gives each lambda its own index. Capturing the loop variable would make
            // every button report 6 once the loop ends.
            int skin = i;
            Button b = Btn("Skin" + i, gunUIGO.transform, () => gunUI.TouchedSkin(skin), new Vector2(-375f + 150f * i, 0f));
            SceneKit.Add<UIButton>(b.gameObject);
            skinsBtn[i] = b.gameObject;
            bgs[i] = b.GetComponent<Image>();
            icons[i] = Img("Icon", b.transform, Color.white);
            locks[i] = Img("Lock", b.transform, Color.black);
            lockIcons[i] = Img("LockIcon", locks[i].transform, Color.white);
            shadows[i] = SceneKit.Add<Shadow>(lockIcons[i].gameObject);
            notifs[i] = Img("Notif", b.transform, Color.red).gameObject;
        }
        Text bulletsText = Label("BulletsText", gunUIGO.transform, "", new Vector2(0f, 150f));
        // The buy, watch, select, subscribe, chest and no-watch buttons all share the spot (0,
        // -200). The controller receives each one's GameObject separately.
        Button buyBtn = Btn("BuyBtn", gunUIGO.transform, gunUI.BuySkin, new Vector2(0f, -200f));
        Button watchBtn = Btn("WatchBtn", gunUIGO.transform, gunUI.WatchSkin, new Vector2(0f, -200f));
        Button selectBtn = Btn("SelectBtn", gunUIGO.transform, gunUI.SwitchSkin, new Vector2(0f, -200f));
        Button subscribeBtn = Btn("SubscribeBtn", gunUIGO.transform, gunUI.SubscribeSkin, new Vector2(0f, -200f));
        Button skinChestBtn = Btn("ChestBtn", gunUIGO.transform, scc.OpenChest, new Vector2(0f, -200f));
        Button sharingBtn = Btn("SharingBtn", gunUIGO.transform, gunUI.MakeScreenShot, new Vector2(300f, -200f));
        GameObject screenShot = Ui("ScreenShot", gunUIGO.transform);
        // The Toon material created here is read back from the renderer and passed as
        // gunScreenshotMat, so the controller and the renderer share one instance.
        SceneKit.Add<MeshRenderer>(screenShot, "sharedMaterial", new Material(Shader.Find("Toon")));
        // scc is passed under two field names, "scc" and "_startCanvasController". The lock colour
        // sets come from Colors: full, half-bright and translucent black.
        SceneKit.Set(gunUI, "guns", guns, "skinsBtn", skinsBtn, "skinsBtnLocks", locks, "skinsBtnLocksIcons", lockIcons,
            "skinsBtnLocksIconsShad", shadows, "notifBtnGO", notifs, "skinsBtnBgImg", bgs, "skinsBtnIconImg", icons,
            "selectedSpr", Spr("Selected"), "viewSpr", Spr("View"), "skinsNormalColor", Color.white,
            "gunBulletsText", bulletsText, "watchBtnText", Label("Text", watchBtn.transform, ""),
            "buyBtnText", Label("Text", buyBtn.transform, ""), "buyBtnGO", buyBtn.gameObject, "watchBtnGO", watchBtn.gameObject,
            "noWatchBtnGO", Btn("NoWatchBtn", gunUIGO.transform, null, new Vector2(0f, -200f)).gameObject,
            "selectBtnGO", selectBtn.gameObject, "selectedBtnGO", Img("SelectedBtn", gunUIGO.transform, Color.white).gameObject,
            "chestBtnGO", skinChestBtn.gameObject, "subscribeBtnGO", subscribeBtn.gameObject,
            "sharingBtnGO", sharingBtn.gameObject, "sharingAddGO", Img("SharingAdd", sharingBtn.transform, Color.white).gameObject,
            "screenShot", SceneKit.Add<ShopScreenShot>(screenShot), "scc", scc, "_startCanvasController", scc,
            "gunScreenshotMF", SceneKit.Add<MeshFilter>(screenShot), "gunScreenshotMat", screenShot.GetComponent<MeshRenderer>().sharedMaterial,
            "lockColorCoins", Colors(1f, 0.8f, 0.1f), "lockColorChest", Colors(0.6f, 0.3f, 0.1f),
            "lockColorInst", Colors(0.8f, 0.2f, 0.6f), "lockColorVideo", Colors(0.2f, 0.6f, 1f),
            "lockSprCoins", Spr("LockCoins"), "lockSprChest", Spr("LockChest"),
            "lockSprInst", Spr("LockInst"), "lockSprVideo", Spr("LockVideo"));

        // Chest screen: the free chest. Found by name by the edu.Ka video callback.
        GameObject chest = Ui("ChestFreeOpener", canvas.transform);
        chest.SetActive(false);
        ChestFreeOpener opener = chest.AddComponent<ChestFreeOpener>();
        Button closerBtn = Btn("Closer", chest.transform, scc.BackToMain);
        Image chestShadow = Img("ChestShadow", chest.transform, Color.black);
        Image gunImg = Img("Gun", chest.transform, Color.white);
        GameObject gunModel = SceneKit.Go("GunModel", gunImg.transform);
        // One material instance is given both to the gun model's renderer and to the opener as
        // gunChestMat.
        Material gunChestMat = new Material(Shader.Find("Toon"));
        SceneKit.Add<MeshRenderer>(gunModel, "sharedMaterial", gunChestMat);
        GameObject timeNode = Ui("ChestTime", chest.transform, new Vector2(0f, -300f));
        // The claim, video, no-video and open buttons all sit at (0, -500). The no-video button
        // has no listener.
        Button claimBtn = Btn("ClaimBtn", chest.transform, opener.ClaimGift, new Vector2(0f, -500f));
        GameObject giftCoins = Ui("GiftCoins", chest.transform, new Vector2(0f, -100f));
        Button closeBtn = Btn("CloseBtn", chest.transform, scc.BackToMain, new Vector2(420f, 700f));
        SceneKit.Set(opener, "startCanvasController", scc, "guns", guns, "gunMF", SceneKit.Add<MeshFilter>(gunModel),
            "chestShadowImg", chestShadow, "chestImg", Img("Chest", chestShadow.transform, Color.black), "gunImg", gunImg,
            "flashImg", Img("Flash", chest.transform, Color.white), "closerImg", closerBtn.GetComponent<Image>(),
            "closerBtn", closerBtn, "pattern", Img("Pattern", chest.transform, Color.white, new Vector2(0f, 600f)).rectTransform,
            "nameText", Label("NameText", chest.transform, "", new Vector2(0f, 600f)),
            "chestTimeText", Label("TimeText", timeNode.transform, ""), "giftCoinsText", Label("Text", giftCoins.transform, ""),
            "chestTimeNodeGO", timeNode,
            "videoOpenBtnGO", Btn("VideoOpenBtn", chest.transform, opener.WatchVideo, new Vector2(0f, -500f)).gameObject,
            "noVideoOpenBtnGO", Btn("NoVideoOpenBtn", chest.transform, null, new Vector2(0f, -500f)).gameObject,
            "openBtnGO", Btn("OpenBtn", chest.transform, opener.OpenChest, new Vector2(0f, -500f)).gameObject,
            "claimBtnGO", claimBtn.gameObject, "giftCoinsGO", giftCoins, "closeBtn", closeBtn,
            "sharingAddGO", Img("SharingAdd", gunImg.transform, Color.white).gameObject, "gunChestMat", gunChestMat,
            "normalCloserColor", new Color(0f, 0f, 0f, 0.7f));

        // Coins screen: a pop-up.
        GameObject coins = Ui("CoinsScreen", canvas.transform);
        coins.SetActive(false);
        // The close button calls the pop-up's own CloseNode rather than a StartCanvasController
        // method.
        UIPopUpScript popUp = SceneKit.Add<UIPopUpScript>(coins, "ease", Ease.OutBack, "withSound", true);
        Label("Text", coins.transform, "金币");
        Btn("CloseBtn", coins.transform, popUp.CloseNode, new Vector2(420f, 500f));

        // Membership screen.
        GameObject member = Ui("MembershipScreen", canvas.transform);
        member.SetActive(false);
        MembershipScript membership = member.AddComponent<MembershipScript>();
        SceneKit.Add<NodeScaleOpenScript>(Ui("Panel", member.transform));
        Label("MembershipText", member.transform, "MEMBERSHIP");
        Btn("CloseBtn", member.transform, membership.Close, new Vector2(420f, 700f));

        // Set last, once every screen and controller exists. startAnim is the UIAnimController
        // added to the start screen above.
        SceneKit.Set(scc, "startScreenGO", start, "shopScreenGO", shop, "chestScreenGO", chest, "coinsScreenGO", coins,
            "membershipScreenGO", member, "chestFreeOpener", opener, "gunUIController", gunUI,
            "startAnim", start.GetComponent<UIAnimController>(), "coinsText", coinsText, "gunsNotifGO", gunsNotif);
    }

    /// <summary>
    /// The RectTransform is added to the plain object from SceneKit.Go. With no pos given, it is
    /// anchored at (0, 0).
    /// </summary>
    static GameObject Ui(string name, Transform parent, Vector2 pos = default(Vector2)) {
        GameObject go = SceneKit.Go(name, parent);
        go.AddComponent<RectTransform>().anchoredPosition = pos;
        return go;
    }

    /// <summary>
    /// Each image gets a new 64×64 sprite named like the object, so no two images share a sprite.
    /// </summary>
    static Image Img(string name, Transform parent, Color color, Vector2 pos = default(Vector2)) {
        return SceneKit.Add<Image>(Ui(name, parent, pos), "color", color, "sprite", Spr(name));
    }

    static Text Label(string name, Transform parent, string text, Vector2 pos = default(Vector2)) {
        return SceneKit.Add<Text>(Ui(name, parent, pos), "text", text);
    }

    // A button with its image; click calls what its On Click list holds.
    static Button Btn(string name, Transform parent, UnityAction click, Vector2 pos = default(Vector2)) {
        Button b = SceneKit.Add<Button>(Img(name, parent, Color.white, pos).gameObject);
        // A null click leaves the list empty, as for NoWatchBtn and NoVideoOpenBtn, which get no
        // callback.
        if (click != null) {
            b.onClick.AddListener(click);
        }
        return b;
    }

    static Sprite Spr(string name) {
        Sprite s = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    /// <summary>
    /// Gives full colour, half brightness and half-transparent black. Colors(1, 0.8, 0.1) gives (1,
    /// 0.8, 0.1), (0.5, 0.4, 0.05) and (0, 0, 0, 0.5).
    /// </summary>
    static Color[] Colors(float r, float g, float b) {
        return new Color[] { new Color(r, g, b), new Color(r * 0.5f, g * 0.5f, b * 0.5f), new Color(0f, 0f, 0f, 0.5f) };
    }

    // The page dots either side of the scroll.
    static Transform[] Circles(string name, Transform parent, int count, int side) {
        // The row sits at x = side·60, y = -350, and dot i at x = side·30·i. With side -1 and
        // count 3, the row is at x -60 and its dots at 0, -30 and -60, so the left row grows
        // leftward and the right row rightward.
        GameObject row = Ui(name, parent, new Vector2(side * 60f, -350f));
        Transform[] t = new Transform[count];
        for (int i = 0; i < count; i++) {
            t[i] = Img("Circle" + i, row.transform, Color.white, new Vector2(side * 30f * i, 0f)).transform;
        }
        return t;
    }

    /// <summary>
    /// Every animation entry built here plays automatically and carries its tag unchanged.
    /// </summary>
    static AnimNode Anim(UIAnimController.AnimNodeTag tag, params UINode[] nodes) {
        return new AnimNode { autoPlay = true, tag = tag, nodes = nodes };
    }

    static UINode Node(RectTransform node, UIAnimController.AnimType type, Vector2 offset, Ease ease) {
        // Every node shares a speed of 0.5 and a delay of 0.1. Only the target, type, offset and
        // ease differ.
        return new UINode { node = node, type = type, offsetPos = offset, speed = 0.5f, delay = 0.1f, ease = ease };
    }
}
