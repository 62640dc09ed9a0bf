/*
 * Builds all game assets in memory on first use: each public property calls Load, which fills the
 * static fields from text resources and creates the materials, textures, meshes and prefab objects
 * in code. Load runs in a fixed order. Guns come first, then the wall, front and background
 * materials that rooms and sections share. The level-object prefabs follow, and the projector
 * material and stone prefab come last. Lines turns each resource text into arrays of words, and
 * every Load* method reads fixed word positions from them. Results stay in the static fields, so
 * repeated access returns the same objects.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// The game's assets as Unity loads them: the ScriptableObjects filled from the data in Resources/
// (guns.txt, shaft.txt, rooms.txt, Sections/*.txt), blank art, and the prefabs. Loaded once, reused across scenes.
public static class GameAssets {
    /// <summary>
    /// Also serves as the load marker: Load checks this field's first gun prefab to decide whether
    /// to rebuild everything.
    /// </summary>
    static Guns guns;
    static Sections sections;
    static Rooms rooms;
    static LevelGenerator.Maps maps;
    static GameObject stone;
    static Material exitMat, projMat;

    public static Guns Guns { get { Load(); return guns; } }
    public static Sections Sections { get { Load(); return sections; } }
    public static Rooms Rooms { get { Load(); return rooms; } }
    public static LevelGenerator.Maps Maps { get { Load(); return maps; } }
    public static GameObject Stone { get { Load(); return stone; } }
    public static Material ExitMat { get { Load(); return exitMat; } }
    public static Material ProjMat { get { Load(); return projMat; } }

    static void Load() {
        // Unity's overloaded == makes a destroyed prefab compare equal to null, so if the first
        // gun prefab was destroyed, the whole set is rebuilt. An empty guns.txt makes guns[0]
        // throw here.
        if (guns != null && guns.guns[0].gun != null) {
            return;
        }
        LoadGuns();
        // Each material is created once and the same instance goes to both LoadRooms and
        // LoadSections, so a change made through rooms.materials also shows on the wall and front
        // prefabs.
        Material wallMat = Mat("Wall"), frontMat = Mat("Front"), backMat = Mat("Background");
        LoadRooms(new Material[] { wallMat, frontMat, backMat });
        LoadSections(wallMat, frontMat);
        LoadMaps();
        projMat = Mat("GunShadowProjector");
        // The stone prefab is kinematic with mass 3 and a sphere collider of radius 0.6, all set
        // before any scene copies it.
        stone = Thing("Stone", Mat("Stone"));
        Rigidbody rb = stone.AddComponent<Rigidbody>();
        rb.mass = 3;
        rb.isKinematic = true;
        stone.AddComponent<SphereCollider>().radius = 0.6f;
    }

    /// <summary>
    /// Splitting on '\n' and then trimming also removes a trailing '\r' from CRLF files. Blank
    /// lines and lines whose first word starts with '#' are dropped. For example, "  pistol 1.5 0.2
    /// Light 3\r" becomes ["pistol","1.5","0.2","Light","3"]. A missing resource makes
    /// Resources.Load return null, and reading .text then throws.
    /// </summary>
    static string[][] Lines(string path) {
        List<string[]> lines = new List<string[]>();
        foreach (string line in Resources.Load<TextAsset>(path).text.Split('\n')) {
            string[] w = line.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (w.Length > 0 && !w[0].StartsWith("#")) {
                lines.Add(w);
            }
        }
        return lines.ToArray();
    }

    /// <summary>
    /// Invariant culture keeps "1.5" parsing as one and a half on locales that use a decimal comma.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>
    /// "2,3,5" gives {2,3,5}. Because Lines already split on spaces, a list written with spaces
    /// after its commas would arrive as separate words.
    /// </summary>
    static int[] Ints(string s) { return System.Array.ConvertAll(s.Split(','), int.Parse); }

    static Material Mat(string name) {
        // Each call makes a new material, even for a name used before, so no two callers share one
        // unless the instance is passed along.
        return new Material(Shader.Find("Standard")) { name = name };
    }

    static Texture2D Tex(string name) {
        // The 256 by 256 size matches the Rect that LoadGuns uses when it cuts each skin icon
        // sprite.
        return new Texture2D(256, 256) { name = name };
    }

    static GameObject Thing(string name, Material mat) {
        // The object gets an empty mesh and the given material as its shared material. Callers may
        // then replace the mesh, as GunPrefab does.
        GameObject go = EngineHost.CreatePrefab(name);
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
        go.AddComponent<MeshRenderer>().sharedMaterial = mat;
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 size, bool trigger) {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    // guns.txt: name shotVector.x shotVector.y taptic skins; the stats come from RSettings "<name>_GUN".
    static void LoadGuns() {
        string[][] lines = Lines("guns");
        guns = ScriptableObject.CreateInstance<Guns>();
        guns.name = "Guns";
        guns.guns = new Guns.GunInfo[lines.Length];
        for (int i = 0; i < lines.Length; i++) {
            string[] w = lines[i];
            string[] stats = RSettings.GetString(w[0] + "_GUN").Split(',');
            Guns.GunInfo g = new Guns.GunInfo {
                name = w[0], globalIndex = i, shootForce = F(stats[0]), bullets = int.Parse(stats[1]), shootSpeed = F(stats[2]),
                shotVector = new Vector2(F(w[1]), F(w[2])), taptic = (TapticImpact)System.Enum.Parse(typeof(TapticImpact), w[3]),
                gunMat = Mat(w[0]), gunMatUI = Mat(w[0] + "_UI"), materialMask = Tex(w[0] + "_mask"), shadow = Tex(w[0] + "_shadow"),
                mesh = new Mesh { name = w[0] }, skins = new Guns.SkinInfo[int.Parse(w[4])]
            };
            // Each skin texture gets a sprite that covers the whole texture with a centre pivot,
            // named "<gun>_icon_<j>".
            for (int j = 0; j < g.skins.Length; j++) {
                Texture2D skin = Tex(w[0] + "_skin_" + j);
                g.skins[j] = new Guns.SkinInfo { index = j, skin = skin, icon = Sprite.Create(skin, new Rect(0, 0, 256, 256), new Vector2(0.5f, 0.5f)) };
                g.skins[j].icon.name = w[0] + "_icon_" + j;
            }
            // Skin 0 is the default texture on both materials, so a skin count of 0 makes this
            // line throw.
            g.gunMat.mainTexture = g.skins[0].skin;
            g.gunMatUI.mainTexture = g.skins[0].skin;
            // The prefab is built only after gunMat and mesh exist, because GunPrefab puts both on
            // the object.
            g.gun = GunPrefab(g);
            guns.guns[i] = g;
        }
    }

    // The gun lies along its x axis, muzzle (gunPoint_2) at +x; the shot pushes it from the muzzle towards gunPoint_1.
    static Gun GunPrefab(Guns.GunInfo g) {
        // The prefab renders the same mesh instance held in GunInfo.mesh rather than the empty
        // mesh Thing made.
        GameObject go = Thing(g.name, g.gunMat);
        go.GetComponent<MeshFilter>().sharedMesh = g.mesh;
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.mass = 2;
        rb.angularDrag = 0.1f;
        rb.isKinematic = true;
        // The 2-unit collider length spans exactly from gunPoint_1 at x = -1 to gunPoint_2 at x =
        // +1.
        BoxCollider col = Box(go, new Vector3(2.0f, 0.6f, 0.4f), false);
        GameObject p1 = SceneKit.Go("gunPoint_1", go.transform);
        p1.transform.localPosition = new Vector3(-1, 0, 0);
        GameObject p2 = SceneKit.Go("gunPoint_2", go.transform);
        p2.transform.localPosition = new Vector3(1, 0, 0);
        GameObject flash = SceneKit.Go("MuzzleFlash", go.transform);
        // The flash sits 0.3 beyond the muzzle and starts inactive.
        flash.transform.localPosition = new Vector3(1.3f, 0, 0);
        flash.SetActive(false);
        // The gun's centre of mass is set 0.15 below its axis.
        return SceneKit.Add<Gun>(go, "rb", rb, "gunPoint_1", p1.transform, "gunPoint_2", p2.transform, "mr", go.GetComponent<MeshRenderer>(),
            "col", col, "flash", flash, "centerOfMass", new Vector3(0, -0.15f, 0));
    }

    // rooms.txt: name and one colour per room material (wall, front, background).
    static void LoadRooms(Material[] mats) {
        rooms = ScriptableObject.CreateInstance<Rooms>();
        rooms.name = "Rooms";
        rooms.materials = mats;
        Dictionary<string, Rooms.ColorSet> sets = new Dictionary<string, Rooms.ColorSet>();
        foreach (string[] w in Lines("rooms")) {
            Rooms.ColorSet set = new Rooms.ColorSet { colors = new Color[w.Length - 1] };
            for (int i = 1; i < w.Length; i++) {
                int c = int.Parse(w[i], NumberStyles.HexNumber);
                set.colors[i - 1] = new Color((c >> 16 & 255) / 255f, (c >> 8 & 255) / 255f, (c & 255) / 255f);
            }
            sets[w[0]] = set;
        }
        rooms.presets = new Rooms.ColorSet[] { sets["preset1"], sets["preset2"], sets["preset3"], sets["preset4"], sets["preset5"] };
        // sceneSetups follows the presets array, so it is 5.
        rooms.sceneSetups = rooms.presets.Length;
        rooms.zeroPatrons = sets["zero"];
        rooms.finish = sets["finish"];
        rooms.tutor = sets["tutor"];
    }

    // shaft.txt: "key value" lines, "level from to levelHeight sections percents bulletRow" lines, "layouts names...".
    static void LoadSections(Material wallMat, Material frontMat) {
        sections = ScriptableObject.CreateInstance<Sections>();
        sections.name = "Sections";
        Dictionary<string, string> v = new Dictionary<string, string>();
        List<Sections.SectionSettings> levels = new List<Sections.SectionSettings>();
        List<List<TextAsset>> groups = new List<List<TextAsset>>();
        foreach (string[] w in Lines("shaft")) {
            if (w[0] == "level") {
                // Levels keep file order. sections and percents are comma lists such as "1,2,3".
                levels.Add(new Sections.SectionSettings { from = int.Parse(w[1]), to = int.Parse(w[2]), levelHeight = int.Parse(w[3]),
                    sectionsArray = Ints(w[4]), percentsArray = Ints(w[5]), bulletRow = int.Parse(w[6]) });
            } else if (w[0] == "layouts") {
                for (int i = 1; i < w.Length; i++) {
                    TextAsset layout = Resources.Load<TextAsset>("Sections/" + w[i]);
                    // The Section built from each layout supplies a 1-based group number. The
                    // groups list is padded with empty groups up to that number. For example,
                    // layouts with indexes 1 and 3 give three groups, the second one empty. An
                    // index of 0 or less makes groups[group - 1] throw.
                    int group = new Section(layout).sectionIndex;
                    while (groups.Count < group) {
                        groups.Add(new List<TextAsset>());
                    }
                    groups[group - 1].Add(layout);
                }
            } else {
                v[w[0]] = w[1];
            }
        }
        sections.cameraOffsetZ = F(v["cameraOffsetZ"]);
        sections.fallGameOver = int.Parse(v["fallGameOver"]);
        sections.maxHeight = int.Parse(v["maxHeight"]);
        sections.minHeight = int.Parse(v["minHeight"]);
        sections.wallScale = F(v["wallScale"]);
        sections.wallOffsetZ = F(v["wallOffsetZ"]);
        sections.sectionSettings = levels.ToArray();
        // One SectionsGroup per group, in group-number order, each holding its layouts in the
        // order they were listed.
        sections.AllSections = groups.ConvertAll(g => new Sections.SectionsGroup { sectionsType = g.ToArray() }).ToArray();
        // Two wall variants and two front variants are created. The fronts use the shared front
        // material, and frontsPercent is read from the key/value lines.
        sections.walls = new GameObject[] { Thing("Wall_1", wallMat), Thing("Wall_2", wallMat) };
        sections.fronts = new Sections.Fronts { prefabs = new GameObject[] { Thing("Front_1", frontMat), Thing("Front_2", frontMat) }, percent = int.Parse(v["frontsPercent"]) };
    }

    /// <summary>
    /// Each level object gets its own material named like it and a box collider, and its behaviour
    /// component is added last. T must derive from ObjectController.
    /// </summary>
    static T Obj<T>(string name, Vector3 size, bool trigger) where T : ObjectController {
        GameObject go = Thing(name, Mat(name));
        Box(go, size, trigger);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Builds a cross: two child arms rotated 0 and 90 degrees about z, each a length × 0.4 × 1
    /// box. The parent itself gets no collider, and the Rotator sits on the parent so both arms
    /// turn together.
    /// </summary>
    static Rotator DoubleRotator(string name, float length) {
        GameObject go = Thing(name, Mat(name));
        for (int i = 0; i < 2; i++) {
            GameObject arm = SceneKit.Go("Arm_" + i, go.transform);
            arm.transform.localEulerAngles = new Vector3(0, 0, 90 * i);
            Box(arm, new Vector3(length, 0.4f, 1), false);
        }
        return go.AddComponent<Rotator>();
    }

    static void LoadMaps() {
        // Pickups (coin, bullet pack, star), the jumper and the exit use trigger colliders.
        // Movers, rotators, the flipper and the balk use solid ones. The number after the
        // underscore in each name matches the collider's x length.
        maps = new LevelGenerator.Maps();
        maps.coin = Obj<Coin>("Coin", new Vector3(0.8f, 0.8f, 0.8f), true);
        maps.bullet = Obj<Bullet>("BulletPack", new Vector3(0.8f, 0.8f, 0.8f), true);
        maps.star = Obj<Star>("Star", new Vector3(1, 1, 1), true);
        maps.mover_2 = Obj<Mover>("Mover_2", new Vector3(2, 0.5f, 1), false);
        maps.mover_3 = Obj<Mover>("Mover_3", new Vector3(3, 0.5f, 1), false);
        maps.mover_4 = Obj<Mover>("Mover_4", new Vector3(4, 0.5f, 1), false);
        maps.rotator_2 = Obj<Rotator>("Rotator_2", new Vector3(2, 0.4f, 1), false);
        maps.rotator_3 = Obj<Rotator>("Rotator_3", new Vector3(3, 0.4f, 1), false);
        maps.rotator_4 = Obj<Rotator>("Rotator_4", new Vector3(4, 0.4f, 1), false);
        maps.rotator2_2 = DoubleRotator("Rotator2_2", 2);
        maps.rotator2_3 = DoubleRotator("Rotator2_3", 3);
        maps.rotator2_4 = DoubleRotator("Rotator2_4", 4);
        maps.jumper = Obj<Jumper>("Jumper", new Vector3(1.5f, 0.5f, 1), true);
        // The jumper's flash child starts inactive and is passed to the jumper under "flash", with
        // its renderer under "mr".
        GameObject flash = SceneKit.Go("JumperFlash", maps.jumper.transform);
        flash.SetActive(false);
        SceneKit.Set(maps.jumper, "flash", flash, "mr", maps.jumper.GetComponent<MeshRenderer>());
        maps.fliper = Obj<Flipper>("Flipper", new Vector3(2, 0.3f, 1), false);
        maps.balk = Obj<Balk>("Balk", new Vector3(1.5f, 1.5f, 1), false);
        // exitMat is kept in a field because GameScene passes it to LevelGenerator as levelFinish.
        exitMat = Mat("Exit");
        maps.exit = Thing("Exit", exitMat);
        // The exit trigger is 30 wide and 10 deep, so it spans the width of the shaft.
        Box(maps.exit, new Vector3(30, 1, 10), true);
        maps.exit.AddComponent<LevelExit>();
    }
}
