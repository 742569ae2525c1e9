// Stand-in for the Unity engine's scene and player loop: the object registry, Awake/Start/Update/OnGUI
// calls, Instantiate's copy, scene loading through builders the host registers, and the frame the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Scene
    {
        internal static List<GameObject> Objects = new List<GameObject>();
        static Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static bool s_Loading;

        /// <summary>Registers the code that builds the scene of that name (the host's part).</summary>
        public static void Register(string sceneName, Action builder) { s_Builders[sceneName] = builder; }

        /// <summary>Empties the scene and the engine's static state.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects.ToList()) DestroyTree(go);
            Objects.Clear();
            Application.loadedLevelName = "";
            Input.Clear();
            Gizmos.Drawn.Clear();
            Unibiller.Reset();
        }

        internal static void Load(string sceneName)
        {
            if (!s_Builders.ContainsKey(sceneName)) { Debug.LogError("Scene " + sceneName + " is not registered"); return; }
            List<GameObject> kept = Objects.Where(g => g.transform.root.gameObject.m_KeepOnLoad).ToList();
            foreach (GameObject go in Objects.Except(kept).ToList()) DestroyTree(go);
            Application.loadedLevelName = sceneName;
            s_Loading = true;
            try { s_Builders[sceneName](); }
            finally { s_Loading = false; }
            foreach (GameObject go in Objects.Where(g => g.transform.parent == null).ToList())
                if (go.activeInHierarchy) AwakeTree(go);
            // Kept objects receive OnLevelWasLoaded with 0, whereas Unity passes the loaded
            // level's index.
            foreach (GameObject go in kept)
                foreach (MonoBehaviour b in go.m_Components.OfType<MonoBehaviour>().ToList())
                    Messages.Invoke(b, "OnLevelWasLoaded", 0);
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.m_Children.ToList())
                foreach (GameObject go in Tree(child.gameObject)) yield return go;
        }

        internal static void AwakeComponent(Component c)
        {
            if (s_Loading || !c.gameObject.m_InScene || !(c is MonoBehaviour b) || b.m_Awoken) return;
            b.m_Awoken = true;
            Call(b, "Awake");
        }

        internal static void AwakeTree(GameObject root)
        {
            foreach (GameObject go in Tree(root).ToList())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components.ToList()) AwakeComponent(c);
        }

        internal static void DestroyTree(GameObject root)
        {
            if (root.transform.m_Parent != null) root.transform.m_Parent.m_Children.Remove(root.transform);
            foreach (GameObject go in Tree(root).ToList())
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
                Objects.Remove(go);
            }
        }

        static void Call(MonoBehaviour b, string method)
        {
            MethodInfo m = Messages.FindMethod(b.GetType(), method, 0);
            if (m != null) Messages.Call(m, b, null);
        }

        static List<MonoBehaviour> Running()
        {
            return Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
        }

        static bool Alive(MonoBehaviour b) { return !b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        /// <summary>Runs one frame of deltaTime seconds: Start, Update, animations, OnGUI.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Unibiller.Advance();
            foreach (MonoBehaviour b in Running())
                if (!b.m_Started && Alive(b)) { b.m_Started = true; Call(b, "Start"); }
            // Only Start and Update run here; Unity also calls LateUpdate and FixedUpdate each
            // frame.
            foreach (MonoBehaviour b in Running())
                if (b.m_Started && Alive(b)) Call(b, "Update");
            foreach (GameObject go in Objects.Where(g => g.activeInHierarchy).ToList())
                foreach (Component c in go.m_Components.ToList())
                {
                    if (c is Animation a && !a.m_Destroyed) a.Advance(deltaTime);
                    if (c is tk2dAnimatedSprite s && !s.m_Destroyed && go.activeInHierarchy) s.Advance(deltaTime);
                }
            // OnGUI runs at most once per frame, and only on frames with a key down. Unity calls
            // it every frame, once per GUI event.
            Event.current = new Event { keyCode = Input.FirstKeyDown() };
            if (Event.current.keyCode != KeyCode.None)
                foreach (MonoBehaviour b in Running())
                    if (Alive(b)) Call(b, "OnGUI");
            Input.EndFrame();
        }

        /// <summary>Runs frames of 1/60 s for the given time.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds; t += 1.0f / 60) Frame(1.0f / 60);
        }

        /// <summary>Calls OnDrawGizmos, and OnDrawGizmosSelected on the selected object, as the editor does.</summary>
        public static void DrawGizmos(GameObject selected)
        {
            foreach (MonoBehaviour b in Running()) Call(b, "OnDrawGizmos");
            if (selected != null)
                foreach (MonoBehaviour b in selected.m_Components.OfType<MonoBehaviour>()) Call(b, "OnDrawGizmosSelected");
        }

        internal static GameObject Clone(GameObject source)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            // The copied Transform keeps the source's local position but has no parent, so cloning
            // a child places the copy at that local offset in world space. Unity keeps the
            // original's world position.
            GameObject copy = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            if (copy.activeInHierarchy) AwakeTree(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, true) { layer = source.layer, isStatic = source.isStatic };
            copy.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.m_Components.Skip(1))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.m_GameObject = copy;
                copy.m_Components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.m_Children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; ++i) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value != null && value.GetType().IsClass && value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value is string))
            {
                object copy = Activator.CreateInstance(value.GetType());
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
