// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform):
// just enough for the game's scripts to run. Messages, frames and scenes are driven by Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed, dying;
        public virtual string name { get { return objectName; } set { objectName = value; } }

        /// <summary>Destroyed at the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj) { if (obj != null) Engine.destroyQueue.Add(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Only the root is kept here: a child marks its whole root hierarchy to survive
            // loading, whereas Unity warns and keeps nothing unless the target is a root object or
            // a component on one.
            if (go != null) go.transform.root.gameObject.keep = true;
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only GameObjects and Components can be copied: any other Object, such as a Material,
            // fails this cast, whereas Unity instantiates any Object.
            GameObject go = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = Engine.Clone(go, position, rotation);
            return original is Component ? copy.GetComponent(original.GetType()) : copy;
        }
        internal Object CloneMembers() { return (Object)MemberwiseClone(); }

        static bool Gone(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Gone(o); }
        /// <summary>
        /// Equality by reference alone, so a destroyed object never equals null here, whereas
        /// Unity's Equals treats a destroyed object as equal to null, as its == operator does.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool live, started;
        public bool enabled
        {
            get { return isEnabled; }
            set { if (isEnabled != value) { isEnabled = value; Engine.Refresh(this); } }
        }
        /// <summary>Called by the engine where Unity would send OnEnable.</summary>
        internal virtual void Enabled() { }
    }

    public sealed class Coroutine { internal IEnumerator routine; internal Behaviour owner; internal int frame; internal double time; internal bool endOfFrame, done; }
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine); }
        public static void print(object message) { Debug.Log(message); }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool prefab, keep;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; }
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        /// <summary>As in Unity, a Transform subtype among the components (RectTransform) replaces the Transform.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            activeSelf = true;
            Type tt = Array.Find(components, c => typeof(Transform).IsAssignableFrom(c)) ?? typeof(Transform);
            transform = (Transform)Activator.CreateInstance(tt);
            transform.go = this;
            this.components.Add(transform);
            Engine.Register(this);
            foreach (Type c in components) if (c != tt) AddComponent(c);
        }

        internal bool InScene { get { return !destroyed && !transform.root.gameObject.prefab; } }
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Engine.RefreshTree(this);
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.go = this;
            components.Add(c);
            Engine.Refresh(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.Find(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
        /// <summary>Searches this object, then its active children depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>Active scene objects only, in creation order, as the engine searches.</summary>
        public static GameObject Find(string name) { return Engine.Live().Find(g => g.name == name && g.activeInHierarchy); }
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.Live().Find(g => g.tag == tag && g.activeInHierarchy); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Live().FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform root { get { return parentT == null ? this : parentT.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.GetEnumerator(); }

        /// <summary>Keeps the world position, rotation and scale, as setting parent does in Unity.</summary>
        public Transform parent
        {
            get { return parentT; }
            set
            {
                Vector3 p = position; Quaternion r = rotation; Vector3 s = lossyScale;
                bool wasActive = gameObject.activeInHierarchy, wasInScene = gameObject.InScene;
                if (parentT != null) parentT.children.Remove(this);
                parentT = value;
                if (value != null) value.children.Add(this);
                position = p; rotation = r;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
                if (wasActive != gameObject.activeInHierarchy || wasInScene != gameObject.InScene) Engine.RefreshTree(gameObject);
            }
        }
        public Vector3 lossyScale
        {
            get { Vector3 ps = parentT == null ? Vector3.one : parentT.lossyScale; return new Vector3(ps.x * localScale.x, ps.y * localScale.y, ps.z * localScale.z); }
        }
        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            return position + rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) { localRotation = localRotation * Quaternion.Euler(new Vector3(xAngle, yAngle, zAngle)); }
    }

    /// <summary>
    /// No anchors, pivot or size, unlike Unity's RectTransform; it behaves as a plain Transform.
    /// </summary>
    public class RectTransform : Transform { }
}
