// Stand-in for the Unity engine API (only what the game calls); draws and sounds nothing.

namespace UnityEngine
{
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

    // No player at the keys: nothing is pressed, moved or touched.
    public static class Input
    {
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
    }
}
