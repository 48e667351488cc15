/*
 * Holds debug windows of buttons and draws the one shown, with a Close button. Show(title,
 * buttons) adds a window, shows it and returns its id; Show(id) shows a window again. The instance
 * is made on first use and kept across scenes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvizo.DebugModule
{
    public class ModalWindow : MonoBehaviour
    {
        class Window
        {
            public string title;
            public ButtonInfo[] buttons;
        }

        private static ModalWindow _instance;
        private readonly List<Window> _windows = new List<Window>();
        private int _shown = -1;
        private Rect _rect = new Rect(10, 10, 300, 500);

        public static ModalWindow instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("ModalWindow").AddComponent<ModalWindow>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        public bool HasWindow(int id)
        {
            return id >= 0 && id < _windows.Count;
        }

        public int Show(string title, ButtonInfo[] buttons)
        {
            _windows.Add(new Window { title = title, buttons = buttons });
            return Show(_windows.Count - 1);
        }

        public int Show(int id)
        {
            _shown = HasWindow(id) ? id : -1;
            return _shown;
        }

        void OnGUI()
        {
            if (_shown >= 0) _rect = GUILayout.Window(0, _rect, DrawWindow, _windows[_shown].title);
        }

        void DrawWindow(int windowId)
        {
            foreach (ButtonInfo button in _windows[_shown].buttons)
            {
                if (GUILayout.Button(button.name)) button.Invoke();
            }
            if (GUILayout.Button("Close")) _shown = -1;
        }
    }
}
