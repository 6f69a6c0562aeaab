// Stand-in for the Unity engine (UnityEngine): the host's side of it. It keeps the loaded objects,
// runs frames (physics, Start, Update, coroutines, then a pending scene load), reports the contacts
// and triggers that the host names, and builds scenes with the builders that the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private class Contact
        {
            internal GameObject first, second;
            internal Vector3 point;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static int frameCount;
        private static List<Coroutine> coroutines = new List<Coroutine>();
        private static List<Contact> contacts = new List<Contact>();
        private static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string pendingScene;

        public static string sceneName { get; private set; }

        /// <summary>Exceptions thrown by the scripts; each is printed, and the frame goes on, as in Unity.</summary>
        public static int errors { get; private set; }

        public static void AddScene(string name, Action builder) { builders[name] = builder; }

        /// <summary>A fresh engine: no objects, empty PlayerPrefs, time at zero.</summary>
        public static void Reset()
        {
            foreach(GameObject gameObject in objects.ToArray()) Destroy(gameObject);
            coroutines.Clear();
            contacts.Clear();
            pendingScene = sceneName = null;
            frameCount = errors = 0;
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0;
            Time.timeScale = AudioListener.volume = 1;
            PlayerPrefs.values.Clear();
            Input.downFrame.Clear();
            Input.upFrame.Clear();
            Random.generator = new System.Random(1);
        }

        /// <summary>Where objects share a name (a sound and a course object), the one with a collider.</summary>
        public static GameObject Find(string name)
        {
            return objects.Find(gameObject => gameObject.name == name && gameObject.GetComponent<Collider>()) ?? objects.Find(gameObject => gameObject.name == name);
        }

        /// <summary>Every object not kept by DontDestroyOnLoad goes, then the scene's builder makes the new ones.</summary>
        public static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            if(name == null) return;
            if(!builders.ContainsKey(name)) {
                Debug.Log("Scene " + name + " is not in the build");
                return;
            }
            foreach(GameObject gameObject in objects.ToArray()) {
                Transform root = gameObject.transform;
                while(root.parent != null) root = root.parent;
                if(!root.gameObject.kept) Destroy(gameObject);
            }
            contacts.Clear();
            coroutines.RemoveAll(coroutine => !coroutine.owner);
            sceneName = name;
            builders[name]();
            Debug.Log("Scene " + name + " loaded");
        }

        private static void Destroy(GameObject gameObject)
        {
            gameObject.destroyed = true;
            foreach(Component component in gameObject.components) component.destroyed = true;
            objects.Remove(gameObject);
        }

        /// <summary>Runs frames of 1/60 s for that many seconds.</summary>
        public static void Run(float seconds)
        {
            for(int i = 0; i < Math.Round(seconds * 60); i++) Frame(1 / 60.0f);
        }

        public static void Frame(float seconds)
        {
            frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += seconds;
            Physics(Time.deltaTime);

            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach(GameObject gameObject in objects.ToArray()) {
                if(!gameObject.activeInHierarchy) continue;
                foreach(Component component in gameObject.components) {
                    if(component is MonoBehaviour behaviour) behaviours.Add(behaviour);
                }
            }
            foreach(MonoBehaviour behaviour in behaviours) {
                if(!behaviour.started && behaviour.enabled && behaviour) {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach(MonoBehaviour behaviour in behaviours) {
                if(behaviour.started && behaviour.enabled && behaviour && behaviour.gameObject.activeInHierarchy) Call(behaviour, "Update");
            }
            foreach(Coroutine coroutine in coroutines.ToArray()) {
                if(coroutine.done) continue;
                if(!coroutine.owner) {
                    coroutines.Remove(coroutine);
                    continue;
                }
                object waitFor = coroutine.waitFor;
                if(waitFor is WaitForSeconds ? Time.time >= coroutine.until : waitFor is Coroutine other ? other.done : coroutine.frame < frameCount) {
                    Step(coroutine);
                }
            }
            LoadPendingScene();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary>Runs the coroutine to its next yield. One that ends resumes at once those that wait on it.</summary>
        private static void Step(Coroutine coroutine)
        {
            bool more = false;
            try {
                more = coroutine.routine.MoveNext();
            } catch(Exception e) {
                Report(e);
            }
            if(!more) {
                coroutine.done = true;
                coroutines.Remove(coroutine);
                foreach(Coroutine waiting in coroutines.ToArray()) {
                    if(waiting.waitFor == coroutine) Step(waiting);
                }
                return;
            }
            coroutine.waitFor = coroutine.routine.Current;
            coroutine.frame = frameCount;
            if(coroutine.waitFor is WaitForSeconds wait) coroutine.until = Time.time + wait.seconds;
        }

        /// <summary>Calls a message method, public or private, if the target has one.</summary>
        internal static object Call(object target, string methodName, params object[] args)
        {
            (Type, string) key = (target.GetType(), methodName);
            if(!methods.TryGetValue(key, out MethodInfo method)) {
                method = methods[key] = key.Item1.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            if(method == null) return null;
            try {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            } catch(TargetInvocationException e) {
                Report(e.InnerException);
                return null;
            }
        }

        private static void Report(Exception e)
        {
            errors++;
            Console.Error.WriteLine(e);
        }

        /// <summary>Whether an object takes part in contacts and triggers: active, with an enabled collider.</summary>
        internal static bool TakesPart(GameObject gameObject)
        {
            Collider collider = gameObject ? gameObject.GetComponent<Collider>() : null;
            return collider && collider.enabled && gameObject.activeInHierarchy;
        }

        /// <summary>
        /// A contact of the first object with the second starts. While it lasts the first does not
        /// sink through the second's surface, which faces along the second's up; it ends by itself
        /// when the first moves up and away.
        /// </summary>
        public static bool Hit(GameObject first, GameObject second)
        {
            if(!TakesPart(first) || !TakesPart(second)) return false;
            contacts.Add(new Contact { first = first, second = second, point = first.transform.position });
            Collide(first, second, "OnCollisionEnter");
            return true;
        }

        public static void Leave(GameObject first, GameObject second)
        {
            Contact contact = contacts.Find(c => c.first == first && c.second == second);
            if(contact != null) End(contact);
        }

        private static void End(Contact contact)
        {
            contacts.Remove(contact);
            Collide(contact.first, contact.second, "OnCollisionExit");
        }

        private static void Collide(GameObject first, GameObject second, string message)
        {
            Vector3 normal = second.transform.up;
            first.SendMessage(message, new Collision(second, normal));
            second.SendMessage(message, new Collision(first, -normal));
        }

        /// <summary>The first object enters or leaves the second's trigger: OnTriggerEnter or OnTriggerExit.</summary>
        public static bool Trigger(GameObject first, GameObject second, string message)
        {
            if(!TakesPart(first) || !TakesPart(second)) return false;
            first.SendMessage(message, second.GetComponent<Collider>());
            second.SendMessage(message, first.GetComponent<Collider>());
            return true;
        }

        /// <summary>A keyboard button goes down in the next frame and up in the one after.</summary>
        public static void Key(string buttonName)
        {
            Input.downFrame[buttonName] = frameCount + 1;
            Input.upFrame[buttonName] = frameCount + 2;
        }

        private static void Physics(float seconds)
        {
            foreach(GameObject gameObject in objects.ToArray()) {
                Rigidbody body = gameObject.GetComponent<Rigidbody>();
                if(body && gameObject.activeInHierarchy) body.Step(seconds);
            }
            foreach(Contact contact in contacts.ToArray()) {
                if(!TakesPart(contact.first) || !TakesPart(contact.second)) {
                    End(contact);
                    continue;
                }
                Vector3 normal = contact.second.transform.up;
                Rigidbody body = contact.first.GetComponent<Rigidbody>();
                Vector3 velocity = body ? body.velocity : Vector3.zero;
                float depth = Vector3.Dot(contact.first.transform.position - contact.point, normal);
                if(depth > 0.01f && Vector3.Dot(velocity, normal) > 0) {
                    End(contact);
                    continue;
                }
                if(depth < 0) contact.first.transform.position -= normal * depth;
                if(body && Vector3.Dot(velocity, normal) < 0) body.velocity = velocity - normal * Vector3.Dot(velocity, normal);
                Collide(contact.first, contact.second, "OnCollisionStay");
            }
        }
    }
}
