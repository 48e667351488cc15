// Stand-in for UnityEngine.Application, Debug and QualitySettings. The log goes to the console and to
// Application.logMessageReceived; data folders are folders on this machine that environment variables can move.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Portuguese = 28, Russian = 30, Spanish = 34, Unknown = 42 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        /// <summary>
        /// Handlers get only the message and the type; Unity's event also passes a stack trace.
        /// </summary>
        public static event Action<string, LogType> logMessageReceived;

        // The last URL passed to OpenURL, for the host and the tests.
        public static string lastOpenedURL;
        public static bool quitRequested;

        /// <summary>
        /// Unity picks these folders per platform. Here an environment variable or a folder beside
        /// the running assembly is used; it is created on each read, and trailing slashes are
        /// trimmed.
        /// </summary>
        public static string persistentDataPath { get { return Folder("UNITY_PERSISTENT_DATA_PATH", "PersistentData"); } }
        public static string dataPath { get { return Folder("UNITY_DATA_PATH", "Assets"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// These are fixed values, while Unity reports the real platform, version, product name,
        /// network state and system language.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string version { get { return "1.0"; } }
        public static string productName { get { return "Game"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        static string Folder(string variable, string name)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path)) path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            path = path.TrimEnd('/', '\\');
            Directory.CreateDirectory(path);
            return path;
        }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>
        /// Only sets quitRequested here; Unity's Quit ends the player.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit");
        }

        internal static void Log(string message, LogType type)
        {
            Action<string, LogType> handler = logMessageReceived;
            if (handler != null) handler(message, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void Log(object message, Object context) { Write(message, LogType.Log); }
        public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args), LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogWarning(object message, Object context) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
            Application.Log(exception.GetType().Name + ": " + exception.Message, LogType.Exception);
        }

        /// <summary>
        /// These draw nothing, while Unity draws the lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Log(text, type);
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }
}
