// Stand-in for Unity's built-in components as the game uses them: Renderer, Collider/BoxCollider,
// Camera, Animation (clips with a length and events, advanced by the frame loop) and AudioSource.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// In this stub the bounds come only from a tk2dBaseSprite's definition size, with a corner
        /// at the object's position, and are zero-sized without one. Unity measures the rendered
        /// geometry.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
                Vector2 size = sprite != null ? sprite.GetDefinition().size : Vector2.zero;
                return new Bounds(transform.position + (Vector3)(size / 2), size);
            }
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// The base collider never reports a hit here, whereas Unity casts against the real shape.
        /// </summary>
        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// This checks only whether the ray's origin falls inside the box's x-y extent and the box
        /// centre lies within distance along z. It ignores the ray's direction, rotation and scale,
        /// which Unity's cast takes into account.
        /// </summary>
        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            if (!enabled || !gameObject.activeInHierarchy) return false;
            Vector3 c = transform.position + center;
            bool hit = Mathf.Abs(ray.origin.x - c.x) <= size.x / 2 && Mathf.Abs(ray.origin.y - c.y) <= size.y / 2
                && Mathf.Abs(c.z - ray.origin.z) <= distance;
            if (hit) hitInfo = new RaycastHit { point = new Vector3(ray.origin.x, ray.origin.y, c.z), distance = Mathf.Abs(c.z - ray.origin.z) };
            return hit;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This returns the first Camera in the registry, not the first enabled camera tagged
        /// MainCamera as Unity does.
        /// </summary>
        public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }

        /// <summary>Orthographic, one world unit a pixel, the screen centre on the camera.</summary>
        public Ray ScreenPointToRay(Vector3 screenPoint)
        {
            Vector3 p = transform.position;
            return new Ray(new Vector3(p.x + screenPoint.x - Screen.width / 2, p.y + screenPoint.y - Screen.height / 2, p.z), Vector3.forward);
        }

    }

    public class AnimationState
    {
        public string name;
        public float length;
        public float time;
        internal List<KeyValuePair<float, string[]>> m_Events = new List<KeyValuePair<float, string[]>>();
    }

    /// <summary>Clips by name with a length and events ("function" with a string parameter at a time).</summary>
    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] List<AnimationState> m_Clips = new List<AnimationState>();
        AnimationState m_Playing;

        public bool isPlaying { get { return m_Playing != null; } }
        public string playingClip { get { return m_Playing == null ? null : m_Playing.name; } }

        /// <summary>Adds a clip: "name:length" then "@time:function[:parameter]" events.</summary>
        public void AddClip(string spec)
        {
            string[] parts = spec.Split('@');
            string[] head = parts[0].Split(':');
            AnimationState clip = new AnimationState { name = head[0], length = float.Parse(head[1], System.Globalization.CultureInfo.InvariantCulture) };
            foreach (string e in parts.Skip(1))
            {
                string[] ev = e.Split(':');
                clip.m_Events.Add(new KeyValuePair<float, string[]>(float.Parse(ev[0], System.Globalization.CultureInfo.InvariantCulture), ev.Skip(1).ToArray()));
            }
            m_Clips.Add(clip);
        }

        public bool Play() { return m_Clips.Count > 0 && Play(m_Clips[0].name); }
        public bool Play(string name)
        {
            AnimationState clip = m_Clips.FirstOrDefault(c => c.name == name);
            if (clip == null) return false;
            m_Playing = new AnimationState { name = clip.name, length = clip.length, m_Events = clip.m_Events };
            return true;
        }
        public void Stop() { m_Playing = null; }
        public void Rewind() { if (m_Playing != null) m_Playing.time = 0; }
        /// <summary>
        /// Does nothing in this stub, whereas Unity applies the current animation pose.
        /// </summary>
        public void Sample() { }
        public IEnumerator GetEnumerator()
        {
            return (m_Playing != null ? new List<AnimationState> { m_Playing } : m_Clips).GetEnumerator();
        }

        internal void Advance(float deltaTime)
        {
            AnimationState playing = m_Playing;
            if (playing == null || !enabled) return;
            float before = playing.time;
            playing.time += deltaTime;
            foreach (KeyValuePair<float, string[]> e in playing.m_Events)
                if (e.Key >= before && e.Key < playing.time) Fire(e.Value);
            if (playing.time >= playing.length && m_Playing == playing) m_Playing = null;
        }

        void Fire(string[] ev)
        {
            object parameter = ev.Length > 1 ? ev[1] : null;
            // The event goes to the first object up the parent chain that has a receiver, whereas
            // Unity calls it only on the animated object's own scripts.
            for (Transform t = transform; t != null; t = t.parent)
                if (Messages.Send(t.gameObject, ev[0], parameter)) return;
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Records what it is asked to play.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }
        public static List<string> Played = new List<string>();
        public void Play() { isPlaying = true; Played.Add(clip.name); }
        public void Stop() { isPlaying = false; }
    }
}
