// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform): written from the game's calls, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [SerializeField] string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        /// <summary>
        /// The clone keeps the source's name, without the "(Clone)" suffix Unity adds. An Object
        /// that is neither GameObject nor Component throws InvalidCastException here, while Unity
        /// can copy it.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = Scene.Clone(source);
            return original is GameObject ? copy : copy.GetComponent(original.GetType());
        }

        /// <summary>
        /// Destruction is immediate here: the object becomes null and leaves the registry at once.
        /// Unity defers it until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) Scene.DestroyTree(go);
            else if (obj is Component c) { c.gameObject.m_Components.Remove(c); c.m_Destroyed = true; }
        }

        /// <summary>
        /// A non-root object marks its whole root tree as kept, whereas Unity applies
        /// DontDestroyOnLoad only to root objects.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Collect(type, Scene.Objects.Where(g => g.activeInHierarchy));
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Collect(type, Scene.Objects);
        }

        static Object[] Collect(Type type, IEnumerable<GameObject> objects)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in objects.ToList())
            {
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                found.AddRange(go.m_Components.Where(type.IsInstanceOfType));
            }
            Array array = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; ++i) array.SetValue(found[i], i);
            return (Object[])array;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_InScene;
        internal bool m_KeepOnLoad;
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_InScene = inScene;
            Transform t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (inScene) Scene.Objects.Add(this);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Deactivating calls nothing, and activating only runs Awake on components not yet awoken.
        /// Unity also calls OnEnable and OnDisable.
        /// </summary>
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            if (value && activeInHierarchy) Scene.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.m_GameObject = this;
            m_Components.Add(c);
            if ((c is tk2dBaseSprite || c is tk2dTextMesh) && GetComponent<Renderer>() == null) AddComponent<Renderer>();
            if (activeInHierarchy) Scene.AwakeComponent(c);
            return c;
        }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() where T : class { return m_Components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() where T : class { return GetComponentInChildren(typeof(T)) as T; }
        public Component GetComponentInChildren(Type type)
        {
            return Scene.Tree(this).Where(g => g.activeInHierarchy).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        }
        public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            return Scene.Tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<T>()).ToArray();
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            // Messages are delivered even to inactive objects, whereas Unity sends no messages to
            // inactive objects.
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                // "/A/B" from a root, "A/B" from any object named A
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                return Scene.Objects.Where(g => g.name == parts[0] && (!name.StartsWith("/") || g.transform.parent == null))
                    .Select(g => g.transform.Find(parts[1])).FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy)?.gameObject;
            }
            return Scene.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        public T GetComponent<T>() where T : class { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() where T : class { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : class { return m_GameObject.GetComponentInChildren<T>(); }
        public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() where T : class { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public Renderer renderer { get { return m_GameObject.renderer; } }
        public Collider collider { get { return m_GameObject.collider; } }
        public Animation animation { get { return m_GameObject.animation; } }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        /// <summary>
        /// Toggling this only sets the flag; Unity also calls OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
    }

    public sealed class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                Vector3 world = position;
                if (m_Parent != null) m_Parent.m_Children.Remove(this);
                m_Parent = value;
                if (value != null) value.m_Children.Add(this);
                position = world;
                if (gameObject.activeInHierarchy) Scene.AwakeTree(gameObject);
            }
        }
        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        /// <summary>
        /// World position here is the parent's position plus the local offset, ignoring parent
        /// rotation and scale, which Unity applies.
        /// </summary>
        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
            set { m_LocalPosition = m_Parent == null ? value : value - m_Parent.position; }
        }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.m_Children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }
        public Transform FindChild(string path) { return Find(path); }
    }

    static class Messages
    {
        public static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
                if (m != null) return m;
            }
            return null;
        }

        public static bool Invoke(object target, string name, object value)
        {
            MethodInfo m = FindMethod(target.GetType(), name, value == null ? 0 : 1) ?? FindMethod(target.GetType(), name, value == null ? 1 : 0);
            if (m == null) return false;
            Call(m, target, m.GetParameters().Length == 0 ? null : new[] { value });
            return true;
        }

        /// <summary>Calls the method, letting its own exception through rather than the reflection wrapper.</summary>
        public static void Call(MethodInfo m, object target, object[] arguments)
        {
            try { m.Invoke(target, arguments); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        public static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (MonoBehaviour b in go.m_Components.OfType<MonoBehaviour>().ToList())
                received |= Invoke(b, name, value);
            return received;
        }
    }
}
