// Stand-in for Unity's immediate-mode GUI: it draws nothing, answers with the defaults and calls no window function.
namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8,
        mouseDown = 0, mouseUp = 1
    }

    public enum FocusType { Keyboard = 1, Passive = 2 }

    public class Event
    {
        /// <summary>
        /// One shared event whose type stays Layout unless code changes it; Unity instead gives the
        /// event being handled, and null outside OnGUI.
        /// </summary>
        public static Event current { get; } = new Event();

        public EventType type = EventType.Layout;
        public Vector2 mousePosition;
        public int button;

        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
    }

    public class GUIStyle
    {
        public string name = "";

        public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static bool changed;

        public static void DragWindow(Rect position) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return value; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return value; }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { return screenRect; }
    }

    public static class GUILayoutUtility
    {
        public static Rect GetRect(float width, float height) { return new Rect(0f, 0f, width, height); }
    }

    public static class GUIUtility
    {
        static int s_LastId;

        public static int hotControl;

        /// <summary>
        /// The id only counts up across all calls; Unity gives the same control the same id on each
        /// pass through OnGUI.
        /// </summary>
        public static int GetControlID(FocusType focus, Rect position) { return ++s_LastId; }
    }
}
