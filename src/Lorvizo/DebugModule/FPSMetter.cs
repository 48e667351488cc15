/*
 * Counts frames per second of unscaled time, refreshed every half second, and draws the figure
 * once shown. The instance is made on first use and kept across scenes.
 */
using UnityEngine;

namespace Lorvizo.DebugModule
{
    public class FPSMetter : MonoBehaviour
    {
        private static FPSMetter _instance;
        private bool _show;
        private int _frames;
        private float _time;
        private float fps;

        public static FPSMetter instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("FPSMetter").AddComponent<FPSMetter>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        public void Show()
        {
            _show = true;
        }

        void Update()
        {
            _frames++;
            _time += Time.unscaledDeltaTime;
            if (_time < 0.5f) return;
            fps = _frames / _time;
            _frames = 0;
            _time = 0;
        }

        void OnGUI()
        {
            if (_show) GUILayout.Label("FPS: " + fps.ToString("0"));
        }
    }
}
