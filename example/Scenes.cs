/*
 * Builds the two scenes in code: Register hands Engine a builder for the main menu and one for the
 * course that every level loads. MakeGame builds the UI and the game controller both scenes share,
 * and each builder then adds its own windows, buttons and objects, finding earlier ones by name
 * through Engine.Find. Course and Vehicle make the course pieces, each a root object with an
 * MGWaterObject and a sphere collider. Because lookups go by name, a builder must make an object
 * before it finds it.
 */
using UnityEngine;
using ExaGames.Common;
using LostPolygon.DynamicWaterSystem;
using Type = MGWaterObject.WaterObjectType;

/// <summary>
/// The host's scene builders, in place of Unity's saved scenes: the main menu, and the course that
/// every level loads. Objects are wired as the inspector would wire them.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each name becomes a child of the Sound object with its own AudioSource, and MGSound.GetSE
    /// finds a sound by that child name. A name missing here makes GetSE return null.
    /// </summary>
    static readonly string[] Sounds = { "Wave", "Bird", "Crowd", "Clear", "GameOver", "Slide", "SlideMove", "Wind", "Flow", "Jump",
        "Foot", "Landing", "Star", "BigStar", "Crash", "Scream", "Laugh", "TouchWater", "WaterDie", "Dead" };
    /// <summary>
    /// eyeTextures gets one texture for each name, in this order and named after it.
    /// </summary>
    static readonly string[] Eyes = { "Eye_Normal", "Eye_Close", "Eye_Fighting", "Eye_Scary", "Eye_Smile", "Eye_Dead" };

    public static void Register() {
        Engine.AddScene("MainMenu", BuildMainMenu);
        Engine.AddScene("Course", BuildCourse);
    }

    /// <summary>
    /// With no parent the object is a scene root. The active state is set after parenting, so false
    /// hides the object and everything under it.
    /// </summary>
    static GameObject Make(string name, GameObject parent, bool active = true) {
        GameObject obj = new GameObject(name);
        if(parent) {
            obj.transform.parent = parent.transform;
        }
        obj.SetActive(active);
        return obj;
    }

    /// <summary>
    /// What both scenes hold: the UI with its windows (the first one shown) and the life dialog, and
    /// the game controller with its level manager, fade, lives and sounds.
    /// </summary>
    static MGWaterGame MakeGame(bool isMainScene, params string[] windows) {
        GameObject ui = Make("UI", null);
        ui.AddComponent<tk2dUIManager>();
        foreach(string window in windows) {
            // Only the first window starts active. For example, "WindowMain" is shown while
            // "WindowMenu" and "WindowStore" start hidden.
            Make(window, ui, window == windows[0]);
        }
        // The navigation manager starts on the first window, found by name, so window names must
        // be unique in the scene.
        ui.AddComponent<tk2dUIExtNavigationManager>().current = Engine.Find(windows[0]);

        GameObject obj = Make("Game", null);
        MGWaterGame game = obj.AddComponent<MGWaterGame>();
        game.isMainScene = isMainScene;
        game.levelManager = obj.AddComponent<MGLevelManager>();
        // An empty array rather than null, so in the course scene level window loops do nothing.
        // The main menu replaces it.
        game.levelManager.levelWindows = new MGLevelWindow[0];
        game.screenFade = obj.AddComponent<MGScreenFade>();
        game.livesManager = obj.AddComponent<LivesManager>();
        game.soundSE = Make("Sound", obj).AddComponent<MGSound>();
        foreach(string sound in Sounds) {
            Make(sound, game.soundSE.gameObject).AddComponent<AudioSource>();
        }
        game.unlockLifeDialog = Make("UnlockLifeDialog", ui, false);
        // Empty arrays, not null, for the course scene; the main menu fills both.
        game.freeVersionMenus = new GameObject[0];
        game.stageLocks = new GameObject[0];
        return game;
    }

    static void BuildMainMenu() {
        MGWaterGame game = MakeGame(true, "WindowMain", "WindowMenu", "WindowStore");
        GameObject main = Engine.Find("WindowMain"), menu = Engine.Find("WindowMenu");
        string[] groups = { "Adventure", "Slide", "River", "Chapter1", "Chapter2" };
        // One window per group, in the order of groups. All start inactive until SetCurrentWindow
        // shows the one for a group.
        game.levelManager.levelWindows = new MGLevelWindow[groups.Length];
        for(int i = 0; i < groups.Length; i++) {
            MGLevelWindow window = Make("Levels" + groups[i], menu, false).AddComponent<MGLevelWindow>();
            window.groupName = groups[i];
            window.pager = window.gameObject.AddComponent<MGLevelPager>();
            game.levelManager.levelWindows[i] = window;
        }
        // Only the main menu has this dialog, so in the course scene unlockFullDialog stays unset
        // and Show prints no name for it.
        game.unlockFullDialog = Make("UnlockFullDialog", Engine.Find("UI"), false);
        game.adventureLocked = Make("AdventureLocked", menu);
        game.riverLocked = Make("RiverLocked", menu);
        game.freeVersionMenus = new GameObject[] { Make("FullVersionButton", main) };
        game.stageLocks = new GameObject[] { Make("StageLock1", menu), Make("StageLock2", menu) };
        game.toggleBGMButton = Make("BGMToggle", main).AddComponent<tk2dUIToggleButton>();
        game.toggleSEButton = Make("SEToggle", main).AddComponent<tk2dUIToggleButton>();
        game.starTextMain = Make("StarText", main).AddComponent<tk2dTextMesh>();
    }

    static void BuildCourse() {
        MGWaterGame game = MakeGame(false, "WindowGame", "WindowPaused", "WindowCompleted");
        GameObject completed = Engine.Find("WindowCompleted");
        game.starUI = Make("StarUI", completed);
        game.failedUI = Make("FailedUI", completed);
        // Both result buttons start hidden, while the star and failed panels are active under the
        // hidden completed window.
        game.NextLevelButton = Make("NextButton", completed, false);
        game.unlockFullButton = Make("UnlockFullButton", completed, false);
        game.starTextGame = Make("StarText", Engine.Find("WindowGame")).AddComponent<tk2dTextMesh>();
        game.JoystickObject = Make("JoystickObject", Engine.Find("UI"));
        game.JoystickLeft = Make("JoystickLeft", game.JoystickObject).AddComponent<CNJoystick>();
        game.JoystickRight = Make("JoystickRight", game.JoystickObject).AddComponent<CNJoystick>();
        game.JoystickLeftIPad = Make("JoystickLeftIPad", game.JoystickObject).AddComponent<CNJoystick>();
        game.JoystickRightIPad = Make("JoystickRightIPad", game.JoystickObject).AddComponent<CNJoystick>();

        GameObject player = Make("Player", null);
        // The player starts at y 1, just above the Float at y 0.5 that it is reported to rest on
        // at the end.
        player.transform.position = new Vector3(0, 1, 0);
        MGWaterPlayer playerScript = player.AddComponent<MGWaterPlayer>();
        // Frozen rotation keeps collisions from tipping the player over.
        player.AddComponent<Rigidbody>().freezeRotation = true;
        player.AddComponent<SphereCollider>();
        player.AddComponent<DW_WaterSplash>();
        playerScript.soundSE = game.soundSE;
        playerScript.characterModel = Make("Character", player);
        playerScript.characterModel.AddComponent<Animator>();
        playerScript.eyeObject = Make("Eye", player);
        playerScript.eyeObject.AddComponent<Renderer>();
        playerScript.eyeTextures = new Texture[Eyes.Length];
        for(int i = 0; i < Eyes.Length; i++) {
            playerScript.eyeTextures[i] = new Texture2D { name = Eyes[i] };
        }

        GameObject floating = Course("Float", Type.FLOAT, 0, 0.5f, 0);
        // The moving float has no gravity and drifts along +x at 1 unit a second from x 5.
        Rigidbody moving = Course("MovingFloat", Type.MOVE_FLOAT, 5, 0.5f, 0).AddComponent<Rigidbody>();
        moving.useGravity = false;
        moving.velocity = new Vector3(1, 0, 0);
        Course("JumpPad", Type.JUMP, -5, 0.5f, 0);
        Course("Star1", Type.STAR_GAME, 0, 2, 5);
        Course("Star2", Type.STAR_GAME, 0, 2, 10);
        Course("ClearStar", Type.STAR_CLEAR, 0, 2, 15);
        Course("Rock", Type.OBSTACLE, 3, 1, 3);
        Course("ClearZone", Type.CLEAR_ZONE, 40, 0, 40);

        // The slide runs down at 45 degrees towards +z; its path follows it.
        GameObject slide = Course("Slide", Type.SLIDE, -20, 100, 0);
        // This is a 45 degree turn about x (sin 22.5° ≈ 0.3827, cos 22.5° ≈ 0.9239). It takes
        // local +z to (0, -0.707, 0.707), down and forward. The path's second knot likewise drops
        // 100 and advances 100.
        slide.transform.rotation = new Quaternion(0.3827f, 0, 0, 0.9239f);
        slide.AddComponent<MegaShape>().knots = new Vector3[] { new Vector3(0, 0, 0), new Vector3(0, -100, 100) };
        // The slide tube sits at y 100.5, half a unit above the slide's top at y 100.
        GameObject slideTube = Vehicle("SlideTube", Type.SLIDE_TUBE, -20, 100.5f);
        // The river tube and boat start at y 0, the height of the water object, which is never
        // moved from the origin. BuoyancyForce lets the water hold them at its surface.
        Vehicle("RiverTube", Type.RIVER_TUBE, 10, 0).AddComponent<BuoyancyForce>();
        Vehicle("Boat", Type.BOAT, 20, 0).AddComponent<BuoyancyForce>();
        Make("Water", null).AddComponent<DynamicWater>();

        // What rests on what when the level starts.
        Engine.Hit(player, floating);
        Engine.Hit(slideTube, slide);
    }

    /// <summary>
    /// Builds a root object at (x, y, z) that holds the type in its MGWaterObject and a sphere
    /// collider, which contacts need.
    /// </summary>
    static GameObject Course(string name, Type type, float x, float y, float z) {
        GameObject obj = Make(name, null);
        obj.transform.position = new Vector3(x, y, z);
        obj.AddComponent<MGWaterObject>().waterObjectType = type;
        obj.AddComponent<SphereCollider>();
        return obj;
    }

    /// <summary>
    /// Adds a Rigidbody and a seat child half a unit higher with its own collider, and links the
    /// seat as the vehicle's dummy. For example, the Boat at (20, 0, 0) gets BoatSeat at (20, 0.5,
    /// 0).
    /// </summary>
    static GameObject Vehicle(string name, Type type, float x, float y) {
        GameObject obj = Course(name, type, x, y, 0);
        obj.AddComponent<Rigidbody>();
        GameObject seat = Make(name + "Seat", obj);
        seat.transform.position = new Vector3(x, y + 0.5f, 0);
        seat.AddComponent<SphereCollider>();
        obj.AddComponent<MGVehicle>().vehicleDummy = seat.AddComponent<MGVehicleDummy>();
        return obj;
    }
}
