// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, transforms and
// coroutines, with Unity's null test for destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
#pragma warning disable 660, 661
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        /// <summary>A destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = (object)a == null || a.destroyed, bIsNull = (object)b == null || b.destroyed;
            return aIsNull || bIsNull ? aIsNull && bIsNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        /// <summary>
        /// Only a GameObject works here; a component throws InvalidCastException, while Unity keeps
        /// the component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { ((GameObject)target).kept = true; }

        /// <summary>The first component of that type on an active object of the loaded scenes.</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach(GameObject gameObject in Engine.objects) {
                if(gameObject.activeInHierarchy) {
                    foreach(Component component in gameObject.components) {
                        if(type.IsInstanceOfType(component)) return component;
                    }
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject() : this("New Game Object") {}

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>Awake runs inside AddComponent.</summary>
        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            // Awake runs here even on an inactive object, and OnEnable is not called; Unity waits
            // for activation, then calls both.
            Engine.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            foreach(Component component in components) {
                if(component is T found) return found;
            }
            return default(T);
        }

        /// <summary>Calls the method of that name, public or private, on every component that has one.</summary>
        public void SendMessage(string methodName, object value)
        {
            // A method that no component has is ignored; by default Unity logs an error when no
            // receiver is found.
            foreach(Component component in components.ToArray()) {
                Engine.Call(component, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        /// <summary>
        /// Inactive children are searched too, unlike Unity's default, which skips inactive
        /// objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            foreach(Component component in gameObject.components) {
                if(component is T t) found.Add(t);
            }
            foreach(Transform child in transform.children) {
                found.AddRange(child.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Private methods too.</summary>
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Engine.Call(this, methodName)); }

        /// <summary>Runs the coroutine at once up to its first yield.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal int frame;
        internal float until;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Keeps its world position; a child is carried along when its parent moves.
    /// </summary>
    public class Transform : Component
    {
        private Vector3 worldPosition;
        private Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        /// <summary>
        /// Setting it does not turn the children, unlike Unity, where they turn about the parent.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            get { return worldPosition; }
            set {
                Vector3 move = value - worldPosition;
                worldPosition = value;
                foreach(Transform child in children) child.position += move;
            }
        }

        public Vector3 forward
        {
            get { return rotation * new Vector3(0, 0, 1); }
            set { rotation = Quaternion.FromTo(new Vector3(0, 0, 1), value); }
        }

        public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }
        public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }

        public Transform parent
        {
            get { return parentTransform; }
            set {
                if(parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if(value != null) value.children.Add(this);
            }
        }

        /// <summary>
        /// Only direct children match, by name; Unity also accepts a path such as parent/child.
        /// </summary>
        public Transform Find(string childName) { return children.Find(child => child.gameObject.name == childName); }
    }
}
