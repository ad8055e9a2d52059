// Stand-in for the Unity engine API (only what the game calls); draws and sounds nothing.

using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only position is held here; Unity's Touch also carries fingerId, phase, deltaPosition and
    /// other fields, which this stub lacks.
    /// </summary>
    public enum KeyCode
    {
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        F = 102,
        G = 103,
        H = 104,
        M = 109,
        P = 112,
        S = 115,
        T = 116,
        X = 120,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        LeftAlt = 308
    }

    public struct Touch
    {
        private readonly Vector2 positionValue;

        internal Touch(Vector2 position) { positionValue = position; }

        public Vector2 position { get { return positionValue; } }
    }

    // The input device is the host's: it sets what is held, where the mouse is, the axes and the
    // touches; GetKeyDown/Up and GetMouseButtonDown/Up report what changed since the last frame,
    // which Engine.RunFrame closes.
    public static class Input
    {
        private static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>(), LastKeys = new HashSet<KeyCode>();
        private static readonly HashSet<int> Buttons = new HashSet<int>(), LastButtons = new HashSet<int>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static Touch[] _touches = new Touch[0];

        public static void SetKey(KeyCode key, bool down) { if (down) Keys.Add(key); else Keys.Remove(key); }
        public static void SetMouseButton(int button, bool down) { if (down) Buttons.Add(button); else Buttons.Remove(button); }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetAxis(string axisName, float value) { Axes[axisName] = value; }
        public static void SetTouches(params Vector2[] positions) { _touches = positions.Select(p => new Touch(p)).ToArray(); }

        internal static void EndFrame()
        {
            LastKeys.Clear();
            LastKeys.UnionWith(Keys);
            LastButtons.Clear();
            LastButtons.UnionWith(Buttons);
        }

        public static bool GetKey(KeyCode key) { return Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Keys.Contains(key) && !LastKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !Keys.Contains(key) && LastKeys.Contains(key); }
        public static bool GetMouseButton(int button) { return Buttons.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return Buttons.Contains(button) && !LastButtons.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return !Buttons.Contains(button) && LastButtons.Contains(button); }
        /// <summary>
        /// An axis name that was never set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return Axes.TryGetValue(axisName, out float value) ? value : 0f; }
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return _touches.Length; } }
        public static Touch[] touches { get { return _touches; } }
    }
}
