// Stand-in for Unity's input (Input, KeyCode, Touch, Event): the host sets what is pressed each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only a few of Unity's key codes exist here, at Unity's numeric values, so any other stored
    /// integer casts to an unnamed value.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
    }

    public class Event
    {
        public KeyCode keyCode;
        /// <summary>
        /// Never null in this stub, whereas in Unity Event.current is null outside event handling
        /// such as OnGUI.
        /// </summary>
        public static Event current = new Event();
    }

    public static class Input
    {
        static HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>();
        static HashSet<int> s_MouseDown = new HashSet<int>(), s_MouseUp = new HashSet<int>();
        static List<Touch> s_Touches = new List<Touch>();

        public static bool multiTouchEnabled;
        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return s_MouseDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return s_MouseUp.Contains(button); }
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        /// <summary>Host: the key goes down and is held for this frame.</summary>
        public static void PressKey(KeyCode key) { s_Down.Add(key); s_Held.Add(key); }
        /// <summary>Host: a mouse click (button down and up) at a screen point this frame.</summary>
        public static void Click(Vector3 screenPoint, int button = 0)
        {
            mousePosition = screenPoint;
            s_MouseDown.Add(button);
            s_MouseUp.Add(button);
        }
        /// <summary>Host: the touches of this frame.</summary>
        public static void SetTouches(params Touch[] touches) { s_Touches = touches.ToList(); }

        internal static KeyCode FirstKeyDown() { return s_Down.Count == 0 ? KeyCode.None : s_Down.First(); }

        internal static void EndFrame()
        {
            foreach (KeyCode k in s_Down) s_Held.Remove(k);
            s_Down.Clear();
            s_MouseDown.Clear();
            s_MouseUp.Clear();
            s_Touches.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            s_Held.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
