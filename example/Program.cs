/*
 * Runs the game without a screen. Start builds the first level's scene, then Main passes each line
 * of standard input to Do until input ends. Do splits a line into words and finds the scene's
 * MGWaterGame. It then turns the first word into a button method called by reflection, a joystick
 * finger, a key, a contact between two named objects, or elapsed time. Show prints the state of
 * the scene, the level, the UI, the player and the sound on five lines or fewer.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using MadLevelManager;

/// <summary>
/// The start: does Unity's part for the game's scripts. It loads the first level of the level list,
/// then reads commands from standard input, one a line, until its end (see README.md).
/// </summary>
public static class Program
{
    public static void Main() {
        Start();
        for(string line = Console.ReadLine(); line != null; line = Console.ReadLine()) {
            Do(line);
        }
    }

    public static void Start() {
        // The builders must be registered before the load, since loading the first level asks
        // Engine for a scene by name, and Engine.LoadPendingScene then builds it.
        Scenes.Register();
        MadLevel.LoadFirst();
        Engine.LoadPendingScene();
    }

    /// <summary>
    /// One command, as a player's finger, a key, or the physics would give it.
    /// </summary>
    public static void Do(string line) {
        // Runs of spaces give no empty words, so a blank or all-space line has zero words and
        // falls to the empty case below.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Looked up anew for each command, because a level load builds a new scene with its own
        // MGWaterGame.
        MGWaterGame game = UnityEngine.Object.FindObjectOfType(typeof(MGWaterGame)) as MGWaterGame;
        // A missing word, a number that does not parse or a name not found throws here, and the
        // catch below prints it instead of stopping the loop.
        try {
            switch(words.Length == 0 ? "" : words[0]) {
            case "": break;
            case "tap":
                // Words after the method name become its arguments, as ints where they parse and
                // as strings otherwise: "tap M 2 Slide" calls MGWaterGame's public M with (2,
                // "Slide").
                object[] args = words.Skip(2).Select(word => int.TryParse(word, out int number) ? (object)number : word).ToArray();
                (typeof(MGWaterGame).GetMethod(words[1]) ?? throw new ArgumentException("there is no button " + words[1])).Invoke(game, args);
                // A method thrown from inside Invoke comes wrapped, which is why the catch prints
                // InnerException's message.
                break;
            case "toggle":
                // Any name other than BGM picks the sound effect toggle.
                tk2dUIToggleButton button = words[1] == "BGM" ? game.toggleBGMButton : game.toggleSEButton;
                // The state is flipped before the tap, so the ToggleBGM or ToggleSE handler reads
                // the new state.
                button.IsOn = !button.IsOn;
                Do("tap Toggle" + words[1]);
                break;
            // The relative position is parsed from the next two words, and the z part stays 0.
            case "stick": game.JoystickLeft.Move(new Vector3(Number(words[1]), Number(words[2]), 0)); break;
            case "lift": game.JoystickLeft.Lift(); break;
            case "press": game.JoystickRight.Touch(); break;
            case "release": game.JoystickRight.Lift(); break;
            case "key": Engine.Key(words[1]); break;
            // Hit and the trigger commands report false when either object has no enabled
            // collider, and TookPart prints that.
            case "hit": TookPart(Engine.Hit(Find(words[1]), Find(words[2]))); break;
            case "leave": Engine.Leave(Find(words[1]), Find(words[2])); break;
            case "enter": TookPart(Engine.Trigger(Find(words[1]), Find(words[2]), "OnTriggerEnter")); break;
            case "exit": TookPart(Engine.Trigger(Find(words[1]), Find(words[2]), "OnTriggerExit")); break;
            case "wait": Engine.Run(Number(words[1])); break;
            case "show": Show(game); break;
            default: Console.WriteLine("Unknown command: " + words[0]); break;
            }
        } catch(Exception e) {
            Console.WriteLine("Cannot " + line + ": " + (e.InnerException ?? e).Message);
        }
    }

    /// <summary>
    /// With the invariant culture, "0.5" parses the same under any system locale.
    /// </summary>
    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    /// <summary>
    /// Throws rather than returning null, so Do prints "Cannot ..." with the missing name.
    /// </summary>
    static GameObject Find(string name) { return Engine.Find(name) ?? throw new ArgumentException("there is no object " + name); }

    static void TookPart(bool tookPart) {
        if(!tookPart) Console.WriteLine("One of them has no enabled collider here");
    }

    /// <summary>
    /// Gives " name" only for an existing object that is active in the hierarchy. The leading space
    /// lets results join into a list, and a null or hidden object adds nothing.
    /// </summary>
    static string Shown(GameObject obj) { return obj && obj.activeInHierarchy ? " " + obj.name : ""; }

    static void Show(MGWaterGame game) {
        MGWaterGlobal global = UnityEngine.Object.FindObjectOfType(typeof(MGWaterGlobal)) as MGWaterGlobal;
        Console.WriteLine("scene " + Engine.sceneName + ", level " + MadLevel.currentLevelName + ", window "
            + tk2dUIExtNavigationManager.Instance.current.name + ", dialogs:" + Shown(game.unlockFullDialog) + Shown(game.unlockLifeDialog)
            + (tk2dUIManager.Instance.InputEnabled ? "" : " (UI input off)"));
        Console.WriteLine("lives " + game.livesManager.Lives + ", stars " + (game.starTextMain ? game.starTextMain.text : "")
            + (game.starTextGame ? game.starTextGame.text : "") + ", results:" + Shown(game.starUI) + Shown(game.failedUI)
            + Shown(game.NextLevelButton) + Shown(game.unlockFullButton));
        MGLevelWindow window = UnityEngine.Object.FindObjectOfType(typeof(MGLevelWindow)) as MGLevelWindow;
        if(window) {
            Console.WriteLine("levels " + string.Join(", ", window.levels));
        }
        MGWaterPlayer player = UnityEngine.Object.FindObjectOfType(typeof(MGWaterPlayer)) as MGWaterPlayer;
        if(player) {
            Console.WriteLine("player " + player.currentState + " at " + player.transform.position + ", velocity "
                + player.GetComponent<Rigidbody>().velocity + ", animation " + player.characterModel.GetComponent<Animator>().currentState
                + ", eye " + player.eyeObject.GetComponent<Renderer>().material.mainTexture?.name
                + ", vehicle " + (player.vehicle ? player.vehicle.gameObject.name : "none"));
        }
        // The music line is added only once an object named BGM exists, which
        // MGSoundGlobal.Instance creates on first use.
        Console.WriteLine("time scale " + Time.timeScale.ToString(CultureInfo.InvariantCulture) + ", banner "
            + (global.admob.bannerView != null && global.admob.bannerView.isShown ? "shown" : "hidden")
            + ", full version " + (global.isFullVersion ? "yes" : "no") + (Engine.Find("BGM") ? ", music volume " + Engine.Find("BGM").GetComponent<AudioSource>().volume : "")
            + ", sound volume " + AudioListener.volume);
    }
}
