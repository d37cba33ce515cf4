// Stand-in for the Unity engine's Application: data folders, the log event, platform, OpenURL (logged) and Quit
// (asks the PlayerLoop to stop; nothing exits the process).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        /// <summary>Environment variable that points persistentDataPath at another folder.</summary>
        public const string PersistentDataPathVariable = "UNITY_PERSISTENT_DATA_PATH";

        static string persistentPathOverride;
        static string createdPath;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Folder for saved data (PlayerPrefs, downloads). Set from code, else from UNITY_PERSISTENT_DATA_PATH,
        /// else a folder "SXP" under the user's local application data (or the temp folder). Created on first use.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                var path = persistentPathOverride;
                if (string.IsNullOrEmpty(path)) path = Environment.GetEnvironmentVariable(PersistentDataPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
                    path = Path.Combine(root, "SXP");
                }
                if (path != createdPath)
                {
                    Directory.CreateDirectory(path);
                    createdPath = path;
                }
                return path;
            }
            set { persistentPathOverride = value; }
        }

        /// <summary>The folder of the running program (the engine's read-only game data folder).</summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        /// <summary>Sends OnApplicationQuit to the scripts, saves PlayerPrefs and sets PlayerLoop.QuitRequested.</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerLoop.RequestQuit();
        }

        /// <summary>Raises logMessageReceived; a null stackTrace means "where the log call was made".</summary>
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var handlers = logMessageReceived;
            if (handlers == null) return;
            stackTrace = stackTrace ?? Environment.StackTrace;
            foreach (LogCallback handler in handlers.GetInvocationList())
            {
                try { handler(condition, stackTrace, type); }
                catch (Exception e) { Console.Error.WriteLine("logMessageReceived handler failed: " + e.Message); }
            }
        }
    }
}
