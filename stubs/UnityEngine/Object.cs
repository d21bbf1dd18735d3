// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, MonoBehaviour, Transform): only what src/ calls, run by Engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        public static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static implicit operator bool(Object o) { return IsAlive(o); }
        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            if (!IsAlive(a) || !IsAlive(b)) return !IsAlive(a) && !IsAlive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>A new copy of the object and its children with their components; Awake runs on the copy.</summary>
        public static Object Instantiate(Object original)
        {
            var go = original as GameObject;
            // Unlike Unity, which can also copy a lone Component together with its GameObject,
            // this stub throws for anything that is not a GameObject.
            if (go == null) throw new ArgumentException("Instantiate takes a GameObject here");
            return Engine.Clone(go);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (IsAlive(obj)) Engine.QueueDestroy(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            // This stub marks the root of whatever tree the object is in. Unity keeps only root
            // objects this way and warns when it is given a child.
            if (go != null) go.transform.root.gameObject.keep = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset, keep, activeSelfFlag = true;
        public Transform transform { get; private set; }
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            asset = Engine.buildingAsset;
            transform = components.Any(t => typeof(RectTransform).IsAssignableFrom(t)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.Register(this);
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy { get { return activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            activeSelfFlag = value;
            if (value && activeInHierarchy) Engine.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>Calls the method of that name on every component of this object that has one.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.ToList())
            {
                var m = Engine.FindMethod(c.GetType(), methodName);
                // A component without the method is skipped silently. Unity's SendMessage by
                // default requires a receiver and logs an error when no component has one.
                if (m == null) continue;
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        /// <summary>Finds an active object by name.</summary>
        public static GameObject Find(string name)
        {
            return Engine.Objects.FirstOrDefault(o => o.name == name && !o.asset && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public new string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();
        [field: SerializeField] public Vector3 localPosition { get; set; }
        [field: SerializeField] public Vector3 localScale { get; set; } = Vector3.one;
        [field: SerializeField] public Vector3 eulerAngles { get; set; }
        /// <summary>
        /// Local and world angles are one value here. In Unity the world angles also include every
        /// parent's rotation.
        /// </summary>
        public Vector3 localEulerAngles { get { return eulerAngles; } set { eulerAngles = value; } }
        Transform parentTransform;
        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public Transform root { get { return parent == null ? this : parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        /// <summary>World position: the parent's position plus the local one (no rotation or scale).</summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            if (parent != null) parent.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) position = world;
            if (gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
        }

        /// <summary>
        /// Only a direct child with that exact name matches. Unity's Transform.Find also accepts a
        /// slash-separated path to a deeper descendant.
        /// </summary>
        public Transform Find(string name) { return children.FirstOrDefault(c => c.gameObject.name == name && !c.destroyed); }
        public Transform FindChild(string name) { return Find(name); }
    }

    public class RectTransform : Transform
    {
        [field: SerializeField] public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    }
}
