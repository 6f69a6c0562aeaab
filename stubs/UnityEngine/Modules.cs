// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): time, input, saved
// preferences, the application and device, sound, animation, rendering and physics components.
// What a player would see or hear happen is printed, one line each.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Time comes from the frames that the host runs; deltaTime and time are scaled by timeScale.</summary>
    public static class Time
    {
        public static float timeScale = 1.0f;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Input
    {
        internal static Dictionary<string, int> downFrame = new Dictionary<string, int>(), upFrame = new Dictionary<string, int>();

        /// <summary>
        /// An unknown button name gives false here; Unity throws an ArgumentException for a button
        /// not set up in its input manager.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return downFrame.TryGetValue(buttonName, out int frame) && frame == Engine.frameCount; }
        public static bool GetButtonUp(string buttonName) { return upFrame.TryGetValue(buttonName, out int frame) && frame == Engine.frameCount; }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> values = new Dictionary<string, int>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out int value) ? value : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool isPlaying { get { return true; } }

        public static void OpenURL(string url) { Debug.Log("Opened " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public enum AndroidActivityIndicatorStyle { Small }

    public static class Handheld
    {
        private static AndroidActivityIndicatorStyle indicatorStyle;

        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { indicatorStyle = style; }
        public static void StartActivityIndicator() { Debug.Log("Activity indicator (" + indicatorStyle + ") shown"); }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in phone"; } }
    }

    public static class AudioListener
    {
        public static float volume = 1.0f;
    }

    /// <summary>A sound plays from Play until Stop.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1.0f;
        public bool loop;
        public bool ignoreListenerVolume;
        /// <summary>
        /// Stays true until Stop even for a sound that does not loop, unlike Unity, where it turns
        /// false when the clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            bool heard = volume * (ignoreListenerVolume ? 1 : AudioListener.volume) > 0;
            Debug.Log("Sound " + gameObject.name + (loop ? " loops" : " plays") + (heard ? "" : " (silent)"));
        }

        public void Stop() { isPlaying = false; }
    }

    public class Animator : Behaviour
    {
        public string currentState;

        public void Play(string stateName) { currentState = stateName; }
        /// <summary>
        /// The state changes at once and transitionDuration is ignored, unlike Unity, which blends
        /// over that time.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { currentState = stateName; }
    }

    public class Texture : Object {}

    public class Texture2D : Texture {}

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;

        internal Collision(GameObject other, Vector3 normal)
        {
            gameObject = other;
            contacts = new ContactPoint[] { new ContactPoint { normal = normal } };
        }
    }

    /// <summary>
    /// Moves by its velocity and turns by its angular velocity once a frame, falling while
    /// useGravity. A body rests where the scene placed it until it is woken, pushed or given a
    /// velocity.
    /// </summary>
    public class Rigidbody : Component
    {
        private bool sleeping = true;
        private Vector3 currentVelocity, force, torque;

        public Vector3 angularVelocity;
        public bool useGravity = true;
        public bool freezeRotation;

        public Vector3 velocity
        {
            get { return currentVelocity; }
            set { currentVelocity = value; sleeping = false; }
        }

        /// <summary>
        /// There is no mass: the force changes velocity as Unity's default force mode would on a
        /// body of mass 1.
        /// </summary>
        public void AddForce(Vector3 addedForce) { force += addedForce; sleeping = false; }
        public void AddTorque(float x, float y, float z) { torque += new Vector3(x, y, z); sleeping = false; }
        public void WakeUp() { sleeping = false; }

        internal void Step(float seconds)
        {
            if(sleeping) return;
            if(useGravity) currentVelocity.y -= 9.81f * seconds;
            currentVelocity += force * seconds;
            angularVelocity += torque * seconds;
            force = torque = Vector3.zero;
            transform.position += currentVelocity * seconds;
            if(!freezeRotation && angularVelocity.magnitude > 0) {
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * seconds * (float)(180 / Math.PI), angularVelocity) * transform.rotation;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
    }
}
