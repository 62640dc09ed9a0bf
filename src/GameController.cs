/*
 * Runs one round of a climbing shooter, where each tap fires the gun and the shot's impulse moves
 * it through a shaft of recycled walls and obstacle sections. Start builds the gun and two
 * screen-wrap copies, measures the visible area from the camera, and fills the object pools.
 * FixedUpdate then adds a wall above the gun and recycles one below it, and each added wall pulls
 * in one pooled section chosen from per-level percent tables. Update moves the camera, fires on
 * held touches and keeps the copies one screen width to each side. gState gates input and pickups;
 * wallsMax and wallsMin bound the live band of walls, and the round ends through GameOver or
 * NextLvl.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {
    /// <summary>
    /// Set only by the first Awake; a later instance leaves it pointing at the earlier one.
    /// </summary>
    public static GameController instance;
    DataManager dm;
    AudioController ac;
    GlobalSplash gs;

    [SerializeField] TutorController tutorController;

    [Header("Settings")]
    [SerializeField] Sections sections;
    [SerializeField] Guns guns;
    [SerializeField] Rooms rooms;
    [SerializeField] LevelGenerator lg;
    [SerializeField] ContinueController cc;

    [Space(10)]
    [Header("Game")]
    public GameState gState;
    public GameType gType;
    [SerializeField] Transform cameraTR;
    float cameraOffsetZ;
    int fallGameOver;

    [Space(10)]
    [Header("Objects")]
    [SerializeField] GameObject[] shells;
    /// <summary>
    /// Time, in globalGameTime, when each shell was last launched; a slot is reused once 1 second
    /// has passed.
    /// </summary>
    float[] shellsTime;
    int shellsCount;

    [SerializeField] GameObject starFX;
    [SerializeField] GameObject[] bulletsFX;
    /// <summary>
    /// Last spawn time of each bullet pickup effect; a slot counts as free 0.3 seconds after it was
    /// used.
    /// </summary>
    float[] bulletsFXTime;
    int bulletsFXCount;

    [SerializeField] GameObject[] coinsFX;
    float[] coinsFXTime;
    int coinsFXCount;

    [SerializeField] GameObject confettiFX;

    [Space(10)]
    [Header("Debug")]
    [SerializeField] Guns.GunType gunType;
    [SerializeField] bool showVectors;
    [SerializeField] bool unlimitBullets;
    [SerializeField] ScreenShotScript screenShot;
    [SerializeField] Transform proj;
    [SerializeField] Material projMat;
    [SerializeField] GameObject gilza;
    [SerializeField] SpriteRenderer sprTest;
    [SerializeField] GameBulletsScript gunBullets;

    float globalGameTime;
    Gun mGun;
    UIGameController gUI;
    /// <summary>
    /// Half the visible width at the gun's plane, computed in Start; the gun wraps from one side to
    /// the other at plus or minus this value.
    /// </summary>
    public float maxOffsetX;

    int bullets, coins, stars;

    Transform cameraMainTR;
    /// <summary>
    /// frustumHeight is the visible height at the camera distance; wallsMax is the y where the next
    /// wall goes and wallsMin is the bottom of the lowest live wall.
    /// </summary>
    float frustumHeight, wallsMax, wallsMin;
    [SerializeField] float cameraShakeCoeff = 0.2f;

    /// <summary>
    /// curWallIndex starts at -4 in MakeWalls, so the first four walls are placed without a
    /// section.
    /// </summary>
    int maxHeight, minHeight, curWallIndex;
    List<Transform> frontsInUse = new List<Transform>();
    List<Transform> frontsInWait = new List<Transform>();
    List<Transform> wallsInUse = new List<Transform>();
    List<Transform> wallsInWait = new List<Transform>();
    [SerializeField] bool makeWalls = true;

    /// <summary>
    /// One list of idle sections per section set, indexed by the 1-based section id minus one;
    /// sectionsInUse is ordered bottom to top and recycled from its front.
    /// </summary>
    List<List<Section>> sectionsInWait = new List<List<Section>>();
    List<Section> sectionsInUse = new List<Section>();
    float sectionsMax;

    List<Coin> coinsObj = new List<Coin>();
    List<Bullet> bulletsObj = new List<Bullet>();
    List<Star> starsObj = new List<Star>();
    List<Mover> movers2Obj = new List<Mover>(), movers3Obj = new List<Mover>(), movers4Obj = new List<Mover>();
    List<Rotator> rotators2Obj = new List<Rotator>(), rotators3Obj = new List<Rotator>(), rotators4Obj = new List<Rotator>(), rotatorsTwo2Obj = new List<Rotator>(), rotatorsTwo3Obj = new List<Rotator>(), rotatorsTwo4Obj = new List<Rotator>();
    List<Jumper> jumpersObj = new List<Jumper>();
    List<Flipper> flipersObj = new List<Flipper>();
    List<Balk> balksObj = new List<Balk>();
    /// <summary>
    /// bulletIndex is the floor interval between bullet rows, taken from the level settings;
    /// curBulletIndex counts floors since the last row.
    /// </summary>
    int bulletIndex, curBulletIndex;
    /// <summary>
    /// curFloor counts section slots handed out, including floors where no section fitted, and
    /// placement stops once it reaches maxFloors.
    /// </summary>
    int maxFloors, curFloor, curLevel, curLevelIndex;
    int addToY;

    Transform mGunTR;
    Vector3 newCameraPos = Vector3.zero;
    Vector3 shootVec = Vector3.zero;
    Vector3 gunVelocity = Vector3.zero;

    Gun mGunCopyL, mGunCopyR;
    Transform mGunCopyLTR, mGunCopyRTR;
    Vector3 copyGunCopyRPos = Vector3.zero;
    Vector3 copyGunCopyLPos = Vector3.zero;

    /// <summary>
    /// Starts far in the past so the first touch fires at once.
    /// </summary>
    float touchTime = -100.0f;
    /// <summary>
    /// Time of the last accepted jumper contact, used for a 0.1 second debounce in PickJump.
    /// </summary>
    float jumpTouchTime = 0.0f;
    /// <summary>
    /// cameraPosY is the camera's current height; maxCameraPosY is the height it last tracked while
    /// the gun was rising.
    /// </summary>
    float shootPosY, cameraPosY, maxCameraPosY;

    bool vibroMuted;
    [SerializeField] GameObject stonePrefab;
    [SerializeField] GiraNotif giraNotif;
    bool stoneActive;
    Coroutine stoneThrower;

    Jumper tempJumper;

    /// <summary>
    /// Three local-space control points for the spent-shell tween, refilled on every shot.
    /// </summary>
    Vector3[] shellPath = new Vector3[3];
    Vector3 shellRot = Vector3.zero;

    /// <summary>
    /// Cleared on focus loss and on game over, so the next shot starts the stone timer again.
    /// </summary>
    bool firstTap;
    public int winNum;

    /// <summary>
    /// The three floor numbers whose sections carry a star, computed in MakeWalls.
    /// </summary>
    [SerializeField] int[] starSections = new int[3];
    /// <summary>
    /// One roll per floor, consumed by AddOneSection at index curFloor to pick that floor's
    /// section.
    /// </summary>
    int[] sectionPercents = new int[0];

    float shootCoeff = 1.0f;
    /// <summary>
    /// Inspector time scale; Update copies it into Time.timeScale only when it differs from TimeD,
    /// the value last applied.
    /// </summary>
    [Range(0,1)] [SerializeField] float timeD = 1.0f;
    float TimeD = 1.0f;

    void Awake () {
        // Only the first controller registers itself.
        if ( instance == null ){
            instance = this;
        }

        Application.targetFrameRate = 60;
        gs = GlobalSplash.instance;
        gs.JustClose();
        // NextLvl reads back these two keys and compares them with these exact values before its
        // Android calls.
        PlayerPrefs.SetString("GAMETYPE", "AD");
        PlayerPrefs.SetString("PHONE", "XIAOMI");
    }

	/// <summary>
	/// The order matters here: CreateGun must run before mGun's bullets are read, and gType must be
	/// Random before MakeWalls, which branches on it.
	/// </summary>
	void Start () {
        dm = DataManager.instance;
        
        // The banner is skipped during the tutorial.
        if (!dm.showTutor) {
            dm.ShowBanner();
        }

        cameraMainTR = Camera.main.transform;
        gUI = UIGameController.instance;
        ac = AudioController.instance;
        gs.OpenSplash();
        CreateGun();
        ac.MusicToGame();
        vibroMuted = dm.vibroMute;

        cameraOffsetZ = sections.cameraOffsetZ;
        // Height of the view at distance d is 2·d·tan(fov/2); for example d = 10 and fov = 60
        // gives about 11.55, and with aspect 0.5625 maxOffsetX is about 3.25.
        frustumHeight = 2.0f * cameraOffsetZ * Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
        maxOffsetX = frustumHeight * Camera.main.aspect/2.0f;

        bullets = mGun.bulletsMax;
        mGunTR = mGun.transform;
        gUI.UpdateCoinsLabel(dm.curCoins);
        // The camera rig sits cameraOffsetZ in front of the play plane.
        newCameraPos.z = -cameraOffsetZ;

        Vars();
        // Vars runs first because it picks the arena colour preset, which has to happen before
        // MakeWalls seeds the random generator.
        gType = GameType.Random;

        if (makeWalls) {
            MakeWalls();
        }

        if (showVectors)
            ShowGunVectors();

        gState = GameState.Playing;
        // The Tutorial state makes CheckTouches ignore touches, so during the tutorial shots come
        // only through TutorShoot.
        if (dm.showTutor) {
            tutorController.rb = mGun.rb;
            tutorController.enabled = true;
            gState = GameState.Tutorial;
        }
    }

    private void OnApplicationFocus(bool hasFocus) {
        // On losing focus, the gun is frozen, the hand hint is shown, and stoneActive is cleared
        // so the stone loop ends and pending stones are skipped.
        if (!hasFocus) {
            if (gState != GameState.GameOver) {
                mGun.rb.isKinematic = true;
                gUI.AppearHandTutor();
                stoneActive = false;

                // During the tutorial firstTap is kept; otherwise it is cleared so that the next
                // shot restarts the stone timer.
                if (gState == GameState.Tutorial) {
                    tutorController.OpenJustTap();
                } else {
                    firstTap = false;
                }
            }
        }
    }

    /// <summary>
    /// GameOver and NextLvl also call this; only Tutorial moves to Playing, so a GameOver state set
    /// just before it is kept.
    /// </summary>
    public void EndTutor() {
        tutorController.CloseTutor();
        tutorController.enabled = false;
        if (gState == GameState.Tutorial) {
            gState = GameState.Playing;
        }
    }

    /// <summary>
    /// Handlers for the continue screen are attached only while this component is enabled and are
    /// detached again in OnDisable.
    /// </summary>
    private void OnEnable() {
        ContinueController.ContinueClosed += CloseGameToStart;
        ContinueController.ContinueRevive += Revive;
        ContinueController.ContinueRestart += ReloadScene;
    }

    private void OnDisable() {
        ac.StoreMusicTime();
        ContinueController.ContinueClosed -= CloseGameToStart;
        ContinueController.ContinueRevive -= Revive;
        ContinueController.ContinueRestart -= ReloadScene;
    }

    /// <summary>
    /// Runs when the continue screen closes without a revive: it logs whether any bullets were
    /// left, marks the round as lost and returns to the start scene after the splash closes.
    /// </summary>
    void CloseGameToStart() {
        dm.LogEventWithParams(LogKeys.GameOver, bullets <= 0 ? "NoPATRONS" : "PATRONS");

        dm.gameWin = false;
        ac.PlayLvlDefeat();
        StartCoroutine(ToStart());
    }

    void Vars() {
        // All slot times start at 0, so until globalGameTime passes each delay no slot counts as
        // free and the pickers fall back to slot 0.
        shellsCount = shells.Length;
        shellsTime = new float[shellsCount];
        for (int i = 0; i < shellsCount; i++) {
            shellsTime[i] = 0.0f;
        }

        bulletsFXCount = bulletsFX.Length;
        bulletsFXTime = new float[bulletsFXCount];
        for (int i = 0; i < bulletsFXCount; i++) {
            bulletsFXTime[i] = 0.0f;
        }

        coinsFXCount = coinsFX.Length;
        coinsFXTime = new float[coinsFXCount];
        for (int i = 0; i < coinsFXCount; i++) {
            coinsFXTime[i] = 0.0f;
        }

        fallGameOver = sections.fallGameOver;

        dm.gameWin = false;
        ChooseArenaSetup();
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so the roll is 1 to sceneSetups.
    /// </summary>
    void ChooseArenaSetup() {
        int index = Random.Range(1, rooms.sceneSetups + 1);
        // A repeat is remapped only if the previous round already repeated. For example, stored 2
        // with curArenaTheSame false and a roll of 2 keeps 2 and sets the flag, and the next roll
        // of 2 becomes 4.
        if (dm.curArenaTheSame && dm.curArenaIndex == index) {
            if (dm.curArenaIndex == 1) {
                index = 3;
            } else if (dm.curArenaIndex == 2) {
                index = 4;
            } else if (dm.curArenaIndex == 3) {
                index = 2;
            } else if (dm.curArenaIndex == 4) {
                index = 1;
            } else if (dm.curArenaIndex == 5) {
                index = 3;
            }
        }

        if (dm.curArenaIndex == index) {
            dm.curArenaTheSame = true;
        } else {
            dm.curArenaTheSame = false;
        }

        // A stored index of 0 forces preset 1 and ignores the roll.
        if (dm.curArenaIndex == 0) {
            dm.curArenaIndex = 1;
        } else {
            dm.curArenaIndex = index;
        }
        // An index above 5 applies no colour preset.
        if (dm.curArenaIndex == 1) {
            rooms.ColorPreset1();
        } else if (dm.curArenaIndex == 2) {
            rooms.ColorPreset2();
        } else if (dm.curArenaIndex == 3) {
            rooms.ColorPreset3();
        } else if (dm.curArenaIndex == 4) {
            rooms.ColorPreset4();
        } else if (dm.curArenaIndex == 5) {
            rooms.ColorPreset5();
        }
    }

    void CreateGun() {
        // The inspector value overrides the saved gun; the saved index is shifted by one into the
        // enum, and curGun below shifts it back to index guns.guns.
        if (gunType == Guns.GunType.Undefind) {
            gunType = (Guns.GunType)(dm.curGun + 1);
        }
        int skin = dm.curSkin;

        // The tutorial always uses the g1 gun with skin 0.
        if (dm.showTutor) {
            gunType = Guns.GunType.g1;
            skin = 0;
        }

        int curGun = ((int)gunType - 1);
        // The prefab is spawned, then its stats, material and skin texture are copied from the
        // settings entry.
        mGun = Instantiate(guns.guns[curGun].gun);
        mGun.bulletsMax = guns.guns[curGun].bullets;
        mGun.shootForce = guns.guns[curGun].shootForce;
        mGun.shotProps = guns.guns[curGun].shotVector;
        mGun.shootSpeed = guns.guns[curGun].shootSpeed;
        mGun.taptic = guns.guns[curGun].taptic;
        mGun.material = guns.guns[curGun].gunMat;
        mGun.material.mainTexture = guns.guns[curGun].skins[skin].skin;
        // The gun starts at height 2, rotated -90 degrees about z.
        mGun.transform.position = new Vector3(0, 2, 0);
        mGun.transform.eulerAngles = new Vector3(0, 0, -90.0f);

        // Both copies clone the configured gun, so they carry its stats and skin; UpdCopies later
        // keeps them one screen width to either side.
        mGunCopyL = Instantiate(mGun);
        mGunCopyL.MakeAsCopy();
        mGunCopyLTR = mGunCopyL.transform;

        mGunCopyR = Instantiate(mGun);
        mGunCopyR.MakeAsCopy();
        mGunCopyRTR = mGunCopyR.transform;

        // The projector shadow uses the gun's own shadow texture.
        projMat.SetTexture("_ShadowTex", guns.guns[curGun].shadow);
    }

    void MakeWalls() {
        maxHeight = sections.maxHeight;
        minHeight = sections.minHeight;

        // Both bounds start two wall heights below zero; a wall is wallScale·3 tall, so wallScale
        // 2 starts them at -12.
        curWallIndex = -4;
        wallsMax -= sections.wallScale * 3.0f * 2.0f;
        wallsMin -= sections.wallScale * 3.0f * 2.0f;
        // Each wall and front prefab gets five inactive copies under this object.
        for (int j = 0; j < sections.walls.Length; j++) {
            for (int i = 0; i < 5; i++) {
                GameObject wall = Instantiate(sections.walls[j], transform);
                wall.transform.position = Vector3.zero;
                wall.transform.eulerAngles = new Vector3(0, 180.0f, 0);
                wall.SetActive(false);
                wallsInWait.Add(wall.transform);
            }
        }

        for (int j = 0; j < sections.fronts.prefabs.Length; j++) {
            for (int i = 0; i < 5; i++) {
                GameObject wall = Instantiate(sections.fronts.prefabs[j], transform);
                wall.transform.position = Vector3.zero;
                wall.transform.eulerAngles = new Vector3(0, 180.0f, 0);
                wall.SetActive(false);
                frontsInWait.Add(wall.transform);
            }
        }

        if (gType == GameType.Random) {
            // Seeding with the level number makes the layout, floor rolls and star floors repeat
            // each time the same level is played, as long as the calls to Random stay in the same
            // order.
            Random.InitState(dm.curLevel + 1);
            curLevel = dm.curLevel + 1;

            // Past the last configured level, one of the fixed levels is replayed; Random.value
            // can reach 1.0, so index 4 can occur, which is why the array repeats its last entry.
            int maxLevel = sections.sectionSettings[sections.sectionSettings.Length - 1].to;
            if (curLevel > maxLevel) {
                int[] array = { 21, 41, 61, 81, 81 };
                int randomIndex = (int)(4.0f * Random.value);
                curLevel = array[randomIndex];
            }
            for (int i = 0; i < sections.sectionSettings.Length; i++) {
                if (curLevel >= sections.sectionSettings[i].from) {
                    // The first settings row that contains the level is taken, and the last row
                    // also accepts levels above its upper bound.
                    if (curLevel <= sections.sectionSettings[i].to || curLevel > sections.sectionSettings[i].to && i >= sections.sectionSettings.Length - 1) {
                        maxFloors = sections.sectionSettings[i].levelHeight;
                        // curFloor is still 0 here, so for example maxFloors 10 and wall height 6
                        // put the exit at 66.
                        lg.CreateExit((maxFloors + 1 - curFloor) * (sections.wallScale * 3.0f));

                        Debug.Log(maxFloors + " - " + i + " - " + curLevel);
                        curLevelIndex = i;
                        break;
                    }
                }
            }

            sectionPercents = new int[maxFloors];
            string str = "section - ";
            for (int i = 0; i < maxFloors; i++) {
                // Each roll is (int)(Random.value·100), which gives 0 to 100.
                sectionPercents[i] = (int)(Random.value * 100.0f);
                str += sectionPercents[i] + ",";
            }
            Debug.Log(str);

            lg.CreateStars();

            // For example maxFloors 27 gives offset 3 and section (30 − 6)/3 = 8, so stars sit on
            // floors 8, 16 and 24.
            int offset = (int)((maxFloors + 3)*0.1f);
            int section = (maxFloors + 3 - offset * 2)/3;
            starSections[0] = section;
            starSections[1] = section * 2;
            starSections[2] = section * 3;
            
            // Each section type gets a single Section instance (k runs once), grouped by set j.
            for (int j = 0; j < sections.AllSections.Length; j++) {
                sectionsInWait.Add(new List<Section>());
                for (int i = 0; i < sections.AllSections[j].sectionsType.Length; i++) {
                    for (int k = 0; k < 1; k++) {
                        sectionsInWait[j].Add(new Section(sections.AllSections[j].sectionsType[i]));
                    }
                }
            }

            // Pools have fixed sizes; when every item of a pool is busy, the Place methods
            // silently skip that object.
            for (int i = 0; i < 80; i++) {
                coinsObj.Add((Coin)CreateNewObject(lg.maps.coin));
            }
            for (int i = 0; i < 10; i++) {
                bulletsObj.Add((Bullet)CreateNewObject(lg.maps.bullet));
            }
            for (int i = 0; i < 5; i++) {
                movers2Obj.Add((Mover)CreateNewObject(lg.maps.mover_2));
            }
            for (int i = 0; i < 5; i++) {
                movers3Obj.Add((Mover)CreateNewObject(lg.maps.mover_3));
            }
            for (int i = 0; i < 5; i++) {
                movers4Obj.Add((Mover)CreateNewObject(lg.maps.mover_4));
            }
            for (int i = 0; i < 3; i++) {
                rotators2Obj.Add((Rotator)CreateNewObject(lg.maps.rotator_2));
            }
            for (int i = 0; i < 3; i++) {
                rotators3Obj.Add((Rotator)CreateNewObject(lg.maps.rotator_3));
            }
            for (int i = 0; i < 3; i++) {
                rotators4Obj.Add((Rotator)CreateNewObject(lg.maps.rotator_4));
            }
            for (int i = 0; i < 3; i++) {
                rotatorsTwo2Obj.Add((Rotator)CreateNewObject(lg.maps.rotator2_2));
            }
            for (int i = 0; i < 3; i++) {
                rotatorsTwo3Obj.Add((Rotator)CreateNewObject(lg.maps.rotator2_3));
            }
            for (int i = 0; i < 3; i++) {
                rotatorsTwo4Obj.Add((Rotator)CreateNewObject(lg.maps.rotator2_4));
            }
            for (int i = 0; i < 20; i++) {
                jumpersObj.Add((Jumper)CreateNewObject(lg.maps.jumper));
            }
            for (int i = 0; i < 8; i++) {
                flipersObj.Add((Flipper)CreateNewObject(lg.maps.fliper));
            }
            for (int i = 0; i < 10; i++) {
                balksObj.Add((Balk)CreateNewObject(lg.maps.balk));
            }

            // These consistency checks only log; they stop nothing.
            for (int i = 0; i < sections.sectionSettings.Length; i++) {
                if (sections.sectionSettings[i].sectionsArray.Length != sections.sectionSettings[i].percentsArray.Length) {
                    Debug.LogError("*** Section count trouble ***");
                }
                for (int j = 0; j < sections.sectionSettings[i].sectionsArray.Length; j++) {
                    if (sections.sectionSettings[i].sectionsArray[j] > sections.AllSections.Length) {
                        Debug.LogError("*** Section count trouble ***");
                    }
                }
            }
        }

        // Five walls are placed at the start, and the first four carry no section because
        // curWallIndex is still negative.
        for (int i = 0; i < 5; i++) {
            AddOneWall();
        }
    }

    /// <summary>
    /// Each pooled object is parented here and left inactive at the origin, turned 180 degrees
    /// about y.
    /// </summary>
    ObjectController CreateNewObject(ObjectController obj){
        ObjectController newObj = Instantiate(obj, transform);
        newObj.transform.position = Vector3.zero;
        newObj.transform.eulerAngles = new Vector3(0, 180.0f, 0);
        newObj.gameObject.SetActive(false);
        return newObj;
    }

    void AddOneWall() {
        // A random idle wall is flipped in x half of the time through a negative scale, which
        // varies its look.
        int select = Random.Range(0, wallsInWait.Count);
        wallsInWait[select].localScale = new Vector3((Random.Range(0, 2) != 1 ? -sections.wallScale : sections.wallScale), sections.wallScale, sections.wallScale);
        wallsInWait[select].position = new Vector3(0, wallsMax, sections.wallOffsetZ);
        wallsInWait[select].gameObject.SetActive(true);
        wallsInUse.Add(wallsInWait[select]);
        wallsInWait.RemoveAt(select);

        // Random mode builds a section on this wall; the other mode shows only the level objects
        // whose y lies between wallsMin and the current wallsMax.
        if (gType == GameType.Random) {
            //--Random
            AddOneSection();
        } else {
            //--Static
            for (int i = 0; i < lg.levelObjects.Count; i++) {
                if (wallsMin <= lg.levelObjects[i].position.y && lg.levelObjects[i].position.y <= wallsMax) {
                    lg.levelObjects[i].gameObject.SetActive(true);
                } else {
                    lg.levelObjects[i].gameObject.SetActive(false);
                }
            }
        }
        AddOneFront();

        // wallsMax moves up only after the section and the front are placed, so both use this
        // wall's base height.
        wallsMax += sections.wallScale * 3.0f;
        curWallIndex++;
    }

    void RemoveOneWall() {
        // wallsInUse is ordered oldest first, so index 0 is the lowest wall.
        wallsInUse[0].gameObject.SetActive(false);
        wallsInUse[0].position = Vector3.zero;
        wallsInWait.Add(wallsInUse[0]);
        wallsInUse.RemoveAt(0);

        // The lowest section and the lowest front are recycled only once they lie fully below the
        // new bottom.
        if (gType == GameType.Random) {
            RemoveOneSection();
        }

        RemoveOneFront();
        wallsMin += sections.wallScale * 3.0f;
    }

    void AddOneSection() {
        // After the last floor, each call moves the exit and confetti to 2 units above the top of
        // the last section.
        if (curFloor >= maxFloors) {
            lg.CorrectExit(sectionsMax + addToY + 2.0f );
            confettiFX.transform.position = new Vector3(0, sectionsMax + addToY + 2.0f, 0);
            return;
        }

        int select = 0;
        bool finded = false;
        if (curWallIndex < 0) {
            return;
        }

        // The floor's roll picks the first entry whose threshold is at least the roll; for example
        // thresholds {50, 80, 100} with ids {2, 1, 3} and a roll of 65 pick id 1.
        for (int i = 0; i < sections.sectionSettings[curLevelIndex].percentsArray.Length; i++) {
            if (sectionPercents[curFloor] <= sections.sectionSettings[curLevelIndex].percentsArray[i]) {
                // A section is chosen only if the previous one ends below this wall; otherwise
                // nothing matches, yet the floor is still used up below.
                if (wallsMax > sectionsMax) {
                    select = sections.sectionSettings[curLevelIndex].sectionsArray[i];
                    finded = true;
                    break;
                }
            }
        }

        curBulletIndex++;
        curFloor++;

        if (finded && sectionsInWait[select - 1].Count > 0) {
            bulletIndex = sections.sectionSettings[curLevelIndex].bulletRow;
            // The index is picked roughly evenly among the idle sections of the chosen type.
            int secIndex = (int)(Random.value * (sectionsInWait[select - 1].Count / 10.0f) * 10.0f);
            // sectionsMax is the top of this section, and posY stores it so that RemoveOneSection
            // knows when the section is fully below.
            sectionsMax = wallsMax + sectionsInWait[select - 1][secIndex].sectionHeight;
            sectionsInWait[select - 1][secIndex].posY = (int)sectionsMax;
            for (int i = 0; i < 3; i++) {
                if (starSections[i] == curFloor) {
                    lg.CorrectStar(sectionsInWait[select - 1][secIndex].starPos.x, sectionsInWait[select - 1][secIndex].starPos.y + addToY + wallsMax, i);
                    break;
                }
            }

            for (int i = 0; i < sectionsInWait[select - 1][secIndex].sectionObjects.Count; i++) {
                // Each entry is an object array: [1] type id, [2] position relative to the wall
                // base, [3] rotation, and for the moving types [4] speed, [5] and [6] extra
                // settings.
                int indexOfObj = (int)sectionsInWait[select - 1][secIndex].sectionObjects[i][1];
                var vec = (Vector3)sectionsInWait[select - 1][secIndex].sectionObjects[i][2];
                vec.y += addToY;
                var vec3 = (Vector3)sectionsInWait[select - 1][secIndex].sectionObjects[i][3];
                if (indexOfObj == 1) {
                    PlaceCoinInSection(vec, vec3, sectionsInWait[select - 1][secIndex]);
                } else if (indexOfObj == 15) {
                    PlaceBalkInSection(vec, sectionsInWait[select - 1][secIndex]);
                } else if (indexOfObj == 13) {
                    PlaceJumperInSection(vec, vec3, sectionsInWait[select - 1][secIndex]);
                } else if (indexOfObj == 14) {
                    PlaceFliperInSection(vec, sectionsInWait[select - 1][secIndex]);
                } else if (indexOfObj == 4) {
                    // Element 6 goes into PlaceMoverInSection's range slot and element 5 into its
                    // sleep slot, which then passes them on as Setup(speed, sleep, range). Setup
                    // therefore gets element 5 second and element 6 third.
                    float speed = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][4];
                    float sleep = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][6];
                    float range = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][5];
                    PlaceMoverInSection(movers2Obj, vec, vec3, speed, sleep, range, sectionsInWait[select - 1][secIndex]);
                } else if (indexOfObj == 5) {
                    float speed = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][4];
                    float sleep = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][6];
                    float range = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][5];
                    PlaceMoverInSection(movers3Obj, vec, vec3, speed, sleep, range, sectionsInWait[select - 1][secIndex]);
                } 
                else if (indexOfObj == 6) {
                    float speed = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][4];
                    float sleep = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][6];
                    float range = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][5];
                    PlaceMoverInSection(movers4Obj, vec, vec3, speed, sleep, range, sectionsInWait[select - 1][secIndex]);
                }
                else if (indexOfObj == 7) {
                    // Ids 7 to 9 and 10 to 12 each map to one of six rotator pools; only the speed
                    // is applied to them.
                    float speed = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][4];
                    PlaceRotatorInSection(rotators2Obj, vec, speed, sectionsInWait[select - 1][secIndex]);
                } else if (indexOfObj == 8) {
                    float speed = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][4];
                    PlaceRotatorInSection(rotators3Obj, vec, speed, sectionsInWait[select - 1][secIndex]);
                } else if (indexOfObj == 9) {
                    float speed = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][4];
                    PlaceRotatorInSection(rotators4Obj, vec, speed, sectionsInWait[select - 1][secIndex]);
                } else if (indexOfObj == 10) {
                    float speed = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][4];
                    PlaceRotatorInSection(rotatorsTwo2Obj, vec, speed, sectionsInWait[select - 1][secIndex]);
                } else if (indexOfObj == 11) {
                    float speed = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][4];
                    PlaceRotatorInSection(rotatorsTwo3Obj, vec, speed, sectionsInWait[select - 1][secIndex]);
                } else if (indexOfObj == 12) {
                    float speed = (float)sectionsInWait[select - 1][secIndex].sectionObjects[i][4];
                    PlaceRotatorInSection(rotatorsTwo4Obj, vec, speed, sectionsInWait[select - 1][secIndex]);
                }
            }
            
            // A bullet row appears every bulletIndex floors, with one free pooled bullet per
            // bulletPos, raised by wallsMax.
            if (curBulletIndex >= bulletIndex) {
                curBulletIndex = 0;
                for (int i = 0; i < sectionsInWait[select - 1][secIndex].bulletPos.Count; i++) {
                    for (int j = 0; j < bulletsObj.Count; j++) {
                        if (!bulletsObj[j].busy) {
                            sectionsInWait[select - 1][secIndex].curBulletPos.x = sectionsInWait[select - 1][secIndex].bulletPos[i].x;
                            sectionsInWait[select - 1][secIndex].curBulletPos.y = wallsMax + sectionsInWait[select - 1][secIndex].bulletPos[i].y;
                            bulletsObj[j].objTR.position = sectionsInWait[select - 1][secIndex].curBulletPos;
                            bulletsObj[j].gameObject.SetActive(true);
                            bulletsObj[j].busy = true;
                            sectionsInWait[select - 1][secIndex].activeObjects.Add(bulletsObj[j]);
                            break;
                        }
                    }
                }
            }
            // The objects placed above were recorded in activeObjects, which DisactivateSection
            // uses when the section is recycled.
            sectionsInUse.Add(sectionsInWait[select - 1][secIndex]);
            sectionsInWait[select - 1].RemoveAt(secIndex);
        } else {
            // If no section fitted but this is a star floor, the star goes at the centre, 2 units
            // above the wall base.
            for (int i = 0; i < 3; i++) {
                if (starSections[i] == curFloor) {
                    lg.CorrectStar(0, 2.0f + wallsMax, i);
                    break;
                }
            }
        }
    }

    void RemoveOneSection() {
        if (sectionsInUse.Count <= 0) {
            return;
        }
        // Only the oldest section is checked, and it stays while its top is still above wallsMin;
        // any later sections wait for further wall removals.
        if (wallsMin < sectionsInUse[0].posY) {
            return;
        }

        sectionsInUse[0].DisactivateSection();
        // sectionIndex is 1-based, matching the indexing of sectionsInWait.
        sectionsInWait[sectionsInUse[0].sectionIndex - 1].Add(sectionsInUse[0]);
        sectionsInUse.RemoveAt(0);
    }

    /// <summary>
    /// Like the other Place methods, this takes the first non-busy pool item, raises pos by
    /// wallsMax, marks the item busy and records it on the section. Setup's last argument is the
    /// direction: 1 for positive speed, otherwise -1.
    /// </summary>
    void PlaceMoverInSection(List<Mover> array, Vector3 pos, Vector3 rot, float speed, float range, float sleep, Section curSection) {
        pos.y += wallsMax;
        for (int i = 0; i < array.Count; i++) {
            if (!array[i].busy) {
                array[i].objTR.position = pos;
                array[i].objTR.eulerAngles = rot;
                array[i].busy = true;
                array[i].gameObject.SetActive(true);
                array[i].Setup(speed, sleep, range, (speed > 0 ? 1 : -1) );
                curSection.activeObjects.Add(array[i]);
                break;
            }
        }
    }

    void PlaceRotatorInSection(List<Rotator> array, Vector3 pos, float speed, Section curSection) {
        pos.y += wallsMax;
        for (int i = 0; i < array.Count; i++) {
            if (!array[i].busy) {
                array[i].objTR.position = pos;
                array[i].speed = speed;
                array[i].busy = true;
                array[i].gameObject.SetActive(true);
                curSection.activeObjects.Add(array[i]);
                break;
            }
        }
    }

    void PlaceCoinInSection(Vector3 pos, Vector3 rot, Section curSection) {
        pos.y += wallsMax;
        for (int i = 0; i < coinsObj.Count; i++) {
            if (!coinsObj[i].busy) {
                coinsObj[i].objTR.position = pos;
                coinsObj[i].SetRot(rot.y);
                coinsObj[i].gameObject.SetActive(true);
                coinsObj[i].busy = true;
                curSection.activeObjects.Add(coinsObj[i]);
                break;
            }
        }
    }

    void PlaceJumperInSection(Vector3 pos, Vector3 rot, Section curSection) {
        pos.y += wallsMax;
        for (int i = 0; i < jumpersObj.Count; i++) {
            if (!jumpersObj[i].busy) {
                jumpersObj[i].objTR.position = pos;
                jumpersObj[i].objTR.eulerAngles = rot;
                jumpersObj[i].gameObject.SetActive(true);
                jumpersObj[i].busy = true;
                jumpersObj[i].Activate();
                curSection.activeObjects.Add(jumpersObj[i]);
                break;
            }
        }
    }

    void PlaceBalkInSection(Vector3 pos, Section curSection) {
        pos.y += wallsMax;
        for (int i = 0; i < balksObj.Count; i++) {
            if (!balksObj[i].busy) {
                balksObj[i].objTR.position = pos;
                
                balksObj[i].gameObject.SetActive(true);
                balksObj[i].busy = true;
                curSection.activeObjects.Add(balksObj[i]);
                break;
            }
        }
    }

    void PlaceFliperInSection(Vector3 pos, Section curSection) {
        pos.y += wallsMax;
        for (int i = 0; i < flipersObj.Count; i++) {
            if (!flipersObj[i].busy) {
                flipersObj[i].objTR.position = pos;

                flipersObj[i].gameObject.SetActive(true);
                flipersObj[i].busy = true;
                flipersObj[i].ResetObj();
                curSection.activeObjects.Add(flipersObj[i]);
                break;
            }
        }
    }

    void AddOneFront() {
        // For example, a percent of 30 places a front on about 30% of the walls, and only while
        // floors remain and wallsMax is above zero.
        if (Random.Range(1, 101) <= sections.fronts.percent) {
            if (frontsInWait.Count > 0 && wallsMax > 0 && curFloor < maxFloors) {
                int select = Random.Range(0, frontsInWait.Count);
                // The integer ranges give a y jitter of -2 to 1 and tilts of -20 to 19 degrees.
                frontsInWait[select].position = new Vector3(0, wallsMax + (Random.Range(-2, 2)), -5);
                frontsInWait[select].eulerAngles = new Vector3( Random.Range(-20, 20), Random.Range(-20, 20), Random.Range(-20, 20));
                frontsInWait[select].gameObject.SetActive(true);
                frontsInUse.Add(frontsInWait[select]);
                frontsInWait.RemoveAt(select);
                
            }
        }
    }

    void RemoveOneFront() {
        if (frontsInUse.Count <= 0) {
            return;
        }
        // A front is kept until its y falls to wallsMin or below.
        if (wallsMin < frontsInUse[0].position.y) {
            return;
        }

        frontsInUse[0].gameObject.SetActive(false);
        frontsInUse[0].position = Vector3.zero;
        frontsInWait.Add(frontsInUse[0]);
        frontsInUse.RemoveAt(0);
    }

    private void FixedUpdate() {
        // Velocity clamping and wall streaming run in the physics step because they edit the
        // rigidbody.
        CheckGun();
    }

    void Update() {
        UpdateBulletsUI();

        
        if (TimeD != timeD) {
            TimeD = timeD;
            Time.timeScale = TimeD;
        }
        
        

        // This accumulates scaled time, so the shot cooldown, effect slots and jump debounce all
        // slow down with timeScale.
        globalGameTime += Time.deltaTime;

        CorrectCamera();
        CheckTouches();
        UpdCopies();
    }

    void CorrectCamera() {
        if (gState == GameState.GameOver) {
            return;
        }

        // While the gun climbs the camera follows it exactly; when it drops, the camera sits
        // halfway between the gun and maxCameraPosY, so max 20 with the gun at 14 puts the camera
        // at 17.
        if (cameraPosY < mGunTR.position.y) {
            cameraPosY = mGunTR.position.y;
            maxCameraPosY = cameraPosY;
        } else {
            cameraPosY = mGunTR.position.y;
            cameraPosY += ( maxCameraPosY - cameraPosY )/2.0f;
        }
        newCameraPos.y = cameraPosY;
        
        // A lerp factor of 1 moves the camera straight to the target.
        cameraTR.position = Vector3.Lerp(cameraTR.position, newCameraPos, 1);
    }

    void CorrectCameraGameOver() {
        // The camera aims at the gun, and then only its pitch is kept.
        cameraTR.LookAt(mGunTR.position);
        newCameraPos.x = cameraTR.eulerAngles.x;
        newCameraPos.y = 0;
        newCameraPos.z = 0;
        cameraTR.eulerAngles = newCameraPos;
    }

    void ShakeCamera(Vector3 vec) {
        // The camera is pushed opposite the shot direction, scaled by cameraShakeCoeff, and
        // tweened back to rest over 0.1 seconds.
        cameraMainTR.localPosition = -vec * cameraShakeCoeff;
        cameraMainTR.DOLocalMove(Vector3.zero, 0.1f);
    }

    void ShakeCameraGameOver() {
        cameraMainTR.DOShakePosition(2.0f, 1.0f, 10, 90f, false, true);
    }

    public void GameOver() {
        // CheckGun keeps calling this each physics step while the gun is below the view, so the
        // guard makes repeat calls do nothing.
        if ( gState == GameState.GameOver ) {
            return;
        }
        gState = GameState.GameOver;
        ShakeCameraGameOver();
        mGun.rb.isKinematic = true;
        mGun.rb.velocity = Vector3.zero;

        ac.PlayGameOver();
        mGunCopyR.gameObject.SetActive(false);
        mGunCopyL.gameObject.SetActive(false);
        proj.gameObject.SetActive(false);
        mGun.gameObject.SetActive(false);

        // The closer overlay is shown only when the continue controller reports true for this coin
        // count.
        if (cc.Appear(coins)) {
            gUI.CloserAppear(0.0f);
        }

        stoneActive = false;
        firstTap = false;
        gunBullets.BulletsCountChanged(100);

        EndTutor();
    }

    void Revive(bool forCoins) {
        // Only a paid revive costs coins; the price comes from the remote setting ReviveCost.
        if (forCoins) {
            dm.curCoins -= (int)RSettings.GetInt("ReviveCost");
        }
        gUI.CloserDisappear();
        mGun.gameObject.SetActive(true);
        mGunCopyR.gameObject.SetActive(true);
        mGunCopyL.gameObject.SetActive(true);
        gState = GameState.Playing;
        proj.gameObject.SetActive(true);
        mGun.rb.isKinematic = true;
        mGun.rb.velocity = Vector3.zero;
        mGun.MakeAsNormal();
        // The gun respawns at the camera height, frozen and fully loaded, and it stays still until
        // the next shot clears isKinematic.
        mGun.transform.position = new Vector3(0, cameraPosY, 0);
        mGun.transform.eulerAngles = new Vector3(0, 0, -90.0f);
        bullets = mGun.bulletsMax;
        StartCoroutine(CorrectAfterRevive());
    }

    IEnumerator CorrectAfterRevive() {
        // The body is briefly made non-kinematic without gravity for one short wait, then frozen
        // again with zero velocity and the starting rotation.
        mGun.rb.useGravity = false;
        mGun.rb.isKinematic = false;
        yield return new WaitForSeconds(0.01f);
        mGun.rb.useGravity = true;
        mGun.rb.isKinematic = true;
        mGun.rb.velocity = Vector3.zero;
        mGun.transform.eulerAngles = new Vector3(0, 0, -90.0f);
    }

    public void NextLvl() {
        if (gState == GameState.GameOver) {
            return;
        }
        // The GameOver state here blocks touches, pickups and any second finish call.
        gState = GameState.GameOver;
        confettiFX.SetActive(true);
        lg.levelFinish.color = lg.finishColor;
        mGun.MakeAsCopy();
        mGunCopyR.gameObject.SetActive(false);
        mGunCopyL.gameObject.SetActive(false);
        mGun.FlyAway();
        proj.gameObject.SetActive(false);
        dm.levelCoins = coins;
        dm.curLevel++;

        // After the level number goes up, levels divisible by 3 make the first static call and all
        // others make the second, and both run only when the two keys hold the values written in
        // Awake. The using declaration disposes the Java class object at the end of each block.
        if (dm.curLevel % 3 == 0) {
            Debug.Log("====>GameController.NextLvl==curLevel:" + dm.curLevel);
            if (PlayerPrefs.GetString("GAMETYPE") == "AD" && PlayerPrefs.GetString("PHONE") == "XIAOMI") {
                using AndroidJavaClass androidClass = new AndroidJavaClass("edu.Ka");
                androidClass.CallStatic("showKds", new object[] { "video", 15});

            }
        }
        if (dm.curLevel % 3 != 0) {
            Debug.Log("====>GameController.NextLvl==curLevel:" + dm.curLevel);
            if (PlayerPrefs.GetString("GAMETYPE") == "AD" && PlayerPrefs.GetString("PHONE") == "XIAOMI") {
                using AndroidJavaClass androidClass = new AndroidJavaClass("edu.Ka");
                androidClass.CallStatic("showKds", "native", 16);

            }
        }

        dm.gameWin = true;
        dm.levelStars = stars;
        gUI.CloserAppear(1.0f);
        ac.PlayLvlWin();

        StartCoroutine(ToStart());
        StartCoroutine(FinishFog());

        gunBullets.BulletsCountChanged(100);

        // Finishing a level also ends the tutorial for good.
        dm.firstTutorCompleted = true;
        dm.showTutor = false;
        EndTutor();
    }

    void CheckGun() {

        // The round ends when the gun falls below the bottom edge of the view, which is cameraPosY
        // minus half of frustumHeight.
        if (mGunTR.position.y < cameraPosY - frustumHeight / 2.0f) {
            GameOver();
        }

        // At most one wall is added and one removed per physics step, so a fast climb catches up
        // over several steps.
        if (mGunTR.position.y > wallsMax - maxHeight) {
            AddOneWall();
        }
        if (mGunTR.position.y > wallsMin + minHeight) {
            RemoveOneWall();
        }
        gunVelocity.x = mGun.rb.velocity.x;
        gunVelocity.y = mGun.rb.velocity.y;
        gunVelocity.z = mGun.rb.velocity.z;

        // Sideways speed above 2 is pulled back by at most 0.4 per step, so 3.0 becomes 2.6, then
        // 2.2, then 2.0.
        if (gunVelocity.x > 2.0f) {
            gunVelocity.x = Mathf.MoveTowards(gunVelocity.x, 2.0f, 0.4f);
        } else if (gunVelocity.x < -2.0f) {
            gunVelocity.x = Mathf.MoveTowards(gunVelocity.x, -2.0f, 0.4f);
        }

        // Upward speed is capped toward shootForce, dropping by at most 2 per step.
        if (gunVelocity.y > mGun.shootForce) {
            gunVelocity.y = Mathf.MoveTowards(gunVelocity.y, mGun.shootForce, 2.0f);
        }

        mGun.rb.velocity = gunVelocity;

        gunVelocity.x = mGunTR.position.x;
        gunVelocity.y = mGunTR.position.y + 1.0f;
        gunVelocity.z = 0;
    }

    void UpdateBulletsUI() {
        Vector3 pos = mGunTR.position;
        // The bullet counter floats one unit above the gun.
        pos.y++;
        gunBullets.transform.position = pos;
    }

    void UpdCopies() {
        // MovePosition moves the gun to the opposite edge at the next physics step.
        if (mGunTR.position.x > maxOffsetX) {
            mGun.rb.MovePosition(new Vector3(-maxOffsetX, mGunTR.position.y, 0));
        }
        if (mGunTR.position.x < -maxOffsetX) {
            mGun.rb.MovePosition(new Vector3(maxOffsetX, mGunTR.position.y, 0));
        }
        // The copies sit 2·maxOffsetX to either side; with maxOffsetX 3.25 and the gun at 2.5,
        // they are at 9.0 and -4.0, so the part of the gun that crosses one edge shows at the
        // other.
        copyGunCopyRPos.x = mGunTR.position.x + maxOffsetX + maxOffsetX;
        copyGunCopyRPos.y = mGunTR.position.y;
        copyGunCopyRPos.z = 0;
        mGunCopyRTR.position = copyGunCopyRPos;

        copyGunCopyLPos.x = mGunTR.position.x - maxOffsetX - maxOffsetX;
        copyGunCopyLPos.y = mGunTR.position.y;

        mGunCopyLTR.position = copyGunCopyLPos;
        mGunCopyRTR.eulerAngles = mGunTR.eulerAngles;
        mGunCopyLTR.eulerAngles = mGunTR.eulerAngles;

        // The same vector is reused to put the shadow projector on the gun.
        copyGunCopyRPos.x = mGunTR.position.x;
        copyGunCopyRPos.y = mGunTR.position.y;
        copyGunCopyRPos.z = 0;
        proj.position = copyGunCopyRPos;
        proj.eulerAngles = mGunTR.eulerAngles;
    }

    

    void Shoot() {
        // The first shot of a run removes the hint and starts the stone timer, always in Random
        // mode and in Maps mode only when the level allows stones.
        if (!firstTap) {
            firstTap = true;
            gUI.RemoveTutor();
            if (stoneThrower != null) StopCoroutine(stoneThrower);

            if (gType == GameType.Random) {
                stoneActive = true;
                stoneThrower = StartCoroutine(StoneThrowerCoroutine());
            } else if (gType == GameType.Maps) {
                if (lg.giraOnLevel) {
                    stoneActive = true;
                    stoneThrower = StartCoroutine(StoneThrowerCoroutine());
                }
            }
        }

        if (!unlimitBullets) {
            // An empty shot flashes the fog colours, shakes the camera, sends a warning haptic,
            // plays the empty sound and unfreezes the gun so that it falls.
            if (bullets <= 0 ) {
                StartCoroutine(ZeroPatronsFog());
                ShakeCamera(Vector3.up);
                mGun.ZeroShot();
                TapticManager.Notification(TapticNotification.Warning);
                ac.PlayEmpty();
                mGun.rb.isKinematic = false;
                return;
            }
        }
        // The shot direction runs from gunPoint_2 toward gunPoint_1, and only x and y are used.
        shootVec.x = mGun.gunPoint_1.position.x - mGun.gunPoint_2.position.x;
        shootVec.y = mGun.gunPoint_1.position.y - mGun.gunPoint_2.position.y;

        shootVec.Normalize();
        AfterShoot(shootVec);
        mGun.rb.isKinematic = false;

        // A falling gun first loses most of its speed, by a factor of 10·shotProps.x, so that a
        // shot reverses the fall; shotProps.x 1.5 divides the speed by 15.
        if (mGun.rb.velocity.y <= 0) {
            mGun.rb.velocity /= 10.0f * mGun.shotProps.x;
        }

        // Sideways push is divided by shotProps.x, and downward push is scaled by (1 −
        // shotProps.y), so -0.8 with shotProps.y 0.5 becomes -0.4.
        shootVec.x = shootVec.x / mGun.shotProps.x;
        if (shootVec.y < 0) {
            shootVec.y = shootVec.y - mGun.shotProps.y * shootVec.y;
        }

        // The impulse is applied at gunPoint_2 instead of the centre of mass, so it also spins the
        // gun.
        mGun.rb.AddForceAtPosition(shootVec * mGun.shootForce, mGun.gunPoint_2.position, ForceMode.Impulse);
    }

    IEnumerator ZeroPatronsFog() {
        rooms.ColorZeroPatronsPreset();
        // Realtime waits keep these colour flashes at 0.2 seconds whatever timeScale is.
        yield return new WaitForSecondsRealtime(0.2f);
        rooms.ColorReturnPreset();
    }

    IEnumerator FinishFog() {
        rooms.ColorFinishPreset();
        yield return new WaitForSecondsRealtime(0.2f);
        rooms.ColorReturnPreset();
    }

    void AfterShoot(Vector3 vec) {
        if ( ac != null ) {
            ac.PlayShoot( dm.curGun );
        }
        // Shot bookkeeping: the bullet count, the label, the counter, camera shake, a spent shell
        // and haptics unless they are muted.
        shootPosY = mGunTR.position.y;
        bullets--;
        gUI.UpdateBulletsLabel(bullets + "/" + mGun.bulletsMax);
        mGun.Shoot();
        gunBullets.BulletsCountChanged(bullets);
        ShakeCamera(vec);
        MakeShell(mGun.gunPoint_1.position);
        if (!vibroMuted) {
            TapticManager.Impact(mGun.taptic);
        }

    }

    void MakeBulletFX(Vector3 pos) {
        int select = 0;
        // The first slot idle for at least 0.3 seconds is used; if none is idle, slot 0 is reused.
        for (int i = 0; i < bulletsFXCount; i++) {
            if (bulletsFXTime[i] + 0.3f <= globalGameTime) {
                select = i;
                break;
            }
        }

        // Turning the object off and on again restarts its effect from the start.
        bulletsFX[select].SetActive(false);
        bulletsFX[select].SetActive(true);
        bulletsFX[select].transform.position = pos;
        bulletsFXTime[select] = globalGameTime;
    }

    void MakeStarFX(Vector3 pos) {
        starFX.SetActive(false);
        starFX.SetActive(true);
        starFX.transform.position = pos;
    }

    void MakeCoinFX(Vector3 pos) {
        int select = 0;
        for (int i = 0; i < coinsFXCount; i++) {
            if (coinsFXTime[i] + 0.3f <= globalGameTime) {
                select = i;
                break;
            }
        }

        coinsFX[select].SetActive(false);
        coinsFX[select].SetActive(true);
        coinsFX[select].transform.position = pos;
        coinsFXTime[select] = globalGameTime;
    }

    void MakeShell(Vector3 pos) {
        int shellIndex = 0;
        for (int i = 0; i < shellsCount; i++) {
            // A shell slot is free once its 1 second tween has had time to finish; if none is
            // free, slot 0 is reused.
            if (shellsTime[i]+1.0f <= globalGameTime) {
                shellIndex = i;
                break;
            }
        }



        int angle = Random.Range(0, 360);
        
        shells[shellIndex].SetActive(true);
        shells[shellIndex].transform.position = pos;
        shellsTime[shellIndex] = globalGameTime;

        
        shellPath[0].x = shells[shellIndex].transform.localPosition.x;
        shellPath[0].y = shells[shellIndex].transform.localPosition.y;
        shellPath[0].z = shells[shellIndex].transform.localPosition.z;

        // The middle point lies halfway toward the origin, shifted 1 unit in a random direction
        // and pushed to z = cameraOffsetZ/2; the end point lies 0.3 units in that direction and 1
        // unit down, at z -1.
        shellPath[1].x = shellPath[0].x * 0.5f + Mathf.Sin( angle * Mathf.Deg2Rad ) * 1.0f;
        shellPath[1].y = shellPath[0].y * 0.5f + Mathf.Cos( angle * Mathf.Deg2Rad ) * 1.0f;
        shellPath[1].z = cameraOffsetZ/2f;

        shellPath[2].x = Mathf.Sin(angle * Mathf.Deg2Rad) * 0.3f;
        shellPath[2].y = Mathf.Cos(angle * Mathf.Deg2Rad) * 0.3f - 1.0f;
        shellPath[2].z = -1.0f;

        shellRot.x = Random.Range(-360, 360);
        shellRot.y = Random.Range(-360, 360);
        shellRot.z = Random.Range(-360, 360);

        shells[shellIndex].transform.DORotate(shellRot, 1.0f, RotateMode.LocalAxisAdd);
        // The lambda captures the local shellIndex, so each tween hides its own shell when it
        // completes.
        shells[shellIndex].transform.DOLocalPath(shellPath, 1.0f, PathType.CatmullRom, PathMode.Full3D, 5).OnComplete(() => {
            shells[shellIndex].SetActive(false);
        });
    }
    
    IEnumerator StoneThrowerCoroutine() {
        // After 5 seconds, a stone warning follows every 5 to 9 seconds (integer range, upper
        // bound excluded) while stoneActive holds.
        yield return new WaitForSeconds(5);
        while (stoneActive) {
            yield return new WaitForSeconds(Random.Range(5, 10));
            Invoke("PrepareForStone", 0.0f);
        }
    }

    void PrepareForStone() {
        if ( !stoneActive) {
            return;
        }
        // The stone's x is picked as a fraction of the view width, kept away from the edges.
        float randPosX = Random.Range(0.1f, 0.9f);
        giraNotif.Appear(randPosX);
        StartCoroutine(ThrowStone(randPosX));
    }

    IEnumerator ThrowStone(float rPosX) {
        yield return new WaitForSeconds(3.0f);
        // x = maxOffsetX·(2r − 1), so r = 0.1 gives -0.8·maxOffsetX; the stone spawns 3 units
        // above the top of the view and is destroyed after 3 seconds.
        GameObject stone = Instantiate(stonePrefab, new Vector3(maxOffsetX * 2.0f * rPosX - maxOffsetX, cameraTR.position.y + frustumHeight / 2f + 3.0f, 0.0f), Quaternion.Euler(0.0f, 180.0f, 0.0f));
        stone.GetComponent<Rigidbody>().isKinematic = false;
        giraNotif.Disappear();
        Destroy(stone, 3.0f);
        
    }

    public void AddBullets(GameObject bullet) {
        if ( gState == GameState.GameOver ) {
            return;
        }

        // Below the maximum the count refills to the maximum, and at or above it grows by one, so
        // it can pass the maximum; with a maximum of 5, a count of 2 becomes 5 and a count of 5
        // becomes 6.
        if (bullets < mGun.bulletsMax) {
            bullet.SetActive(false);
            bullets = mGun.bulletsMax;
        } else {
            bullet.SetActive(false);
            bullets++;
        }
        gunBullets.BulletsCountChanged(bullets);
        mGun.ResetColors();
        ac.PlayPickUPBullets();

        MakeBulletFX(bullet.transform.position);
    }

    public void PickCoin(GameObject coin) {
        if (gState == GameState.GameOver) {
            return;
        }
        coins++;
        coin.SetActive(false);
        ac.PlayPickUPCoin();
        MakeCoinFX(coin.transform.position);
    }

    public void PickStar(GameObject star) {
        if (gState == GameState.GameOver) {
            return;
        }
        // The UI gets the count before it is incremented, and the sound gets the count after, so
        // the first star passes 0 and then 1.
        gUI.UpdateStar(stars);
        stars++;
        star.SetActive(false);
        ac.PlayPickUPStar(stars);
        MakeStarFX(star.transform.position);
    }

    public void PickJump(GameObject jump) {
        // Contacts within 0.1 seconds of the last accepted one are ignored.
        if ( globalGameTime - 0.1f > jumpTouchTime ) {
            tempJumper = jump.GetComponent<Jumper>();
            tempJumper.Flash();
            tempJumper.Diactivate();
            jumpTouchTime = globalGameTime;
            MakeContact();
            // Current speed is cut to a tenth before an impulse of 20 along the jumper's up axis.
            mGun.rb.velocity /= 10f;
            mGun.rb.AddForce(jump.transform.up * 20.0f, ForceMode.Impulse);
        }
    }

    public void PickBlock(GameObject block) {
        
        // The block is hidden 0.1 seconds after contact.
        StartCoroutine(RemoveBlock(block));
    }

    IEnumerator RemoveBlock(GameObject block) {
        yield return new WaitForSeconds(0.1f);
        block.SetActive(false);
    }

    public void CheckWalls() {
       
    }

    public void MakeContact() {
        ac.PlayContact();
    }

    void CheckTouches() {

        // Input is ignored while the membership screen is open or the state is not Playing.
        if ( dm.membershipOnScreen ) {
            return;
        }
        if (gState != GameState.Playing) {
            return;
        }
        if (Input.touchCount > 0) {
            // Holding a touch fires every shootSpeed seconds; releasing sets touchTime back into
            // the past so that the next touch fires at once.
            if (touchTime + mGun.shootSpeed <= globalGameTime) {
                touchTime = globalGameTime;
                Shoot();
            }
        } else {
            touchTime = -10.0f;
        }
    }

    void ShowGunVectors() {
        // Draws 180 rays, 2 degrees apart, each shaped by the same shotProps math as Shoot, for
        // 100 seconds in the scene view.
        float circleRes = 180;
        float deg = 360 / circleRes;
        for (int i = 0; i < circleRes; i++) {
            Vector3 vec = new Vector3(Mathf.Sin(deg * i * Mathf.Deg2Rad) * 2.0f, Mathf.Cos(deg * i * Mathf.Deg2Rad) * 2.0f, 0);
            vec.Normalize();
            vec.x /= mGun.shotProps.x;

            if (vec.y < 0) {
                vec.y = vec.y - mGun.shotProps.y * vec.y;
            }
            Debug.DrawLine(Vector3.zero, vec, Color.yellow, 100.0f);
        }
    }

    public void TutorShoot() {
        // This bypasses the state gate in CheckTouches, and stamping touchTime keeps a held touch
        // from firing again straight away.
        touchTime = globalGameTime;
        Shoot();
    }

    /// <summary>
    /// Scene 2 is the one ReloadScene and Restart load; scene 1 is where ToStart returns.
    /// </summary>
    public void ReloadScene() {
        SceneManager.LoadScene(2);
    }

    /// <summary>
    /// Waits for the splash to close, flags the return for the home scene and updates scores before
    /// loading scene 1.
    /// </summary>
    IEnumerator ToStart() {
        yield return new WaitForSeconds(0.5f);
        gs.CloseSplash();
        yield return new WaitForSeconds(0.5f);
        dm.toHomeFromGame = true;
        dm.UpdateScores();
        SceneManager.LoadSceneAsync(1);
        yield return null;
    }

    IEnumerator Restart() {
        yield return new WaitForSeconds(0.5f);
        gs.CloseSplash();
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadSceneAsync(2);
        yield return null;
    }

    /// <summary>
    /// gState gates CheckTouches, pickups, camera tracking and the finish and game-over guards.
    /// </summary>
    public enum GameState {
        Undefind,
        Tutorial,
        Playing,
        Pause,
        GameOver
    }

    /// <summary>
    /// Random builds sections from seeded rolls; Maps only shows or hides level objects that
    /// already exist.
    /// </summary>
    public enum GameType {
        Undefind,
        Maps,
        Random
    }
}
