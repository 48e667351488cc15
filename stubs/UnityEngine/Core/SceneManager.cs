// Stand-in for UnityEngine.SceneManagement. Scene files are not written: loading a scene by name starts an empty
// scene of that name (Single unloads the others, destroying their objects but the DontDestroyOnLoad ones).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Keeps the loaded scenes and a queue of load and unload operations, which ProcessOperations
    /// runs at the start of each frame. The scene events fire after each step, and any exception
    /// from a handler is logged. Unlike Unity, which refuses a name missing from the build
    /// settings, any name loads.
    /// </summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal string name;
        internal int buildIndex;
        internal bool loaded = true;
    }

    public struct Scene
    {
        readonly SceneData m_Data;

        internal Scene(SceneData data) { m_Data = data; }

        public string name { get { return m_Data != null ? m_Data.name : null; } }
        public int buildIndex { get { return m_Data != null ? m_Data.buildIndex : -1; } }
        public bool isLoaded { get { return m_Data != null && m_Data.loaded; } }
        public bool IsValid() { return m_Data != null; }

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (GameObject go in PlayerLoop.s_Objects)
                if (m_Data != null && go.m_Scene == m_Data && go.transform.parent == null) roots.Add(go);
            return roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public override bool Equals(object other) { return other is Scene && this == (Scene)other; }
        public override int GetHashCode() { return m_Data != null ? m_Data.GetHashCode() : 0; }
    }

    public static class SceneManager
    {
        internal static SceneData s_Active;
        internal static readonly SceneData s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static readonly List<string> s_Names = new List<string>();

        // Names of the scenes loaded so far, in order, for the host to print.
        public static readonly List<string> loadedSceneNames = new List<string>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }

        internal static void Reset()
        {
            s_Operations.Clear();
            s_Loaded.Clear();
            s_Names.Clear();
            loadedSceneNames.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            s_Active = NewScene("");
            s_Loaded.Add(s_Active);
        }

        /// <summary>
        /// Build indices come from the order in which names are first used, starting at 0 for the
        /// empty start scene, not from the build settings.
        /// </summary>
        static SceneData NewScene(string name)
        {
            if (!s_Names.Contains(name)) s_Names.Add(name);
            return new SceneData { name = name, buildIndex = s_Names.IndexOf(name) };
        }

        public static int sceneCount { get { return s_Loaded.Count; } }
        public static Scene GetActiveScene() { return new Scene(s_Active); }

        // As in Unity, LoadScene completes at the start of the next frame.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(() => Load(sceneName, mode)).m_Sync = true; }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(() => Load(sceneName, mode)); }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData scene = s_Loaded.Find(s => s.name == sceneName);
            if (scene == null || s_Loaded.Count < 2) { Debug.LogError("Unloading scene '" + sceneName + "' is not possible."); return null; }
            return Queue(() => Unload(scene));
        }

        static AsyncOperation Queue(Action action)
        {
            var op = new AsyncOperation { m_Action = action };
            s_Operations.Add(op);
            return op;
        }

        // Called at the start of each frame: an async operation reaches 0.9 and, when allowSceneActivation is set,
        // completes; one that waits for activation holds the ones queued after it, as in Unity.
        internal static void ProcessOperations()
        {
            while (s_Operations.Count > 0)
            {
                AsyncOperation op = s_Operations[0];
                if (!op.m_Sync)
                {
                    op.progress = 0.9f;
                    if (!op.allowSceneActivation) return;
                }
                s_Operations.RemoveAt(0);
                op.m_Action();
                op.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            SceneData scene = NewScene(name);
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Loaded.ToArray()) Unload(old);
                Scene previous = new Scene(s_Active);
                s_Active = scene;
                Time.s_LevelLoad = Time.s_Time;
                Raise(() => { if (activeSceneChanged != null) activeSceneChanged(previous, new Scene(scene)); });
            }
            s_Loaded.Add(scene);
            loadedSceneNames.Add(name);
            Raise(() => { if (sceneLoaded != null) sceneLoaded(new Scene(scene), mode); });
        }

        static void Unload(SceneData scene)
        {
            foreach (GameObject go in PlayerLoop.s_Objects.ToArray())
                if (go.m_Scene == scene && go.transform.parent == null) PlayerLoop.DestroyNow(go);
            scene.loaded = false;
            s_Loaded.Remove(scene);
            if (s_Active == scene && s_Loaded.Count > 0) s_Active = s_Loaded[0];
            Raise(() => { if (sceneUnloaded != null) sceneUnloaded(new Scene(scene)); });
        }

        static void Raise(Action raise)
        {
            try { raise(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
