// Stand-in for Unity's Input, Screen and SystemInfo. No device: keys, mouse and touches are what a host or test sets
// through SetKey / SetMousePosition / SetTouches (mouse buttons are KeyCode.Mouse0..Mouse2).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftShift = 304, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static Touch[] s_Touches = new Touch[0];

        public static bool multiTouchEnabled = true;
        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get { return Vector3.zero; } }

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static bool anyKey { get { return s_Held.Count > 0; } }
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        // Unity's default axes from the held keys, without smoothing.
        public static float GetAxisRaw(string axisName)
        {
            if (axisName == "Vertical") return Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
            // Only Vertical and Horizontal exist here, so any other name throws. Unity's default
            // input settings also define axes such as Mouse X and Fire1.
            if (axisName == "Horizontal") return Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        /// <summary>
        /// This returns the raw -1, 0 or 1 at once. In Unity, GetAxis eases toward that value over
        /// several frames, by the axis's sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        static float Axis(KeyCode plus, KeyCode altPlus, KeyCode minus, KeyCode altMinus)
        {
            return (GetKey(plus) || GetKey(altPlus) ? 1f : 0f) - (GetKey(minus) || GetKey(altMinus) ? 1f : 0f);
        }

        // Stand-in setters. GetKeyDown/GetKeyUp answer true for the last SetKey until the next SetKey or ResetInput.
        public static void SetKey(KeyCode key, bool down)
        {
            s_Down.Clear();
            s_Up.Clear();
            if (down) { if (s_Held.Add(key)) s_Down.Add(key); }
            else if (s_Held.Remove(key)) s_Up.Add(key);
        }

        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        public static void SetTouches(params Touch[] touches) { s_Touches = touches ?? new Touch[0]; }

        public static void ResetInput()
        {
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes do not change. Unity reports the real screen or window, so Camera.pixelWidth
        /// and aspect here follow these values.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 160f; } }
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait = true;
        public static bool autorotateToPortraitUpsideDown = true;
        public static bool autorotateToLandscapeLeft = true;
        public static bool autorotateToLandscapeRight = true;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceUniqueIdentifier { get { return "00000000000000000000000000000000"; } }
        public static int systemMemorySize { get { return 4096; } }
    }
}
