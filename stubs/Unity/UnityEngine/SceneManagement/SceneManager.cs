// Stand-in for the Unity engine's SceneManager: no scenes exist; LoadScene only records the names asked for.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        static readonly List<string> loaded = new List<string>();

        /// <summary>The scene names passed to LoadScene, in order (a Single load clears the earlier ones).</summary>
        public static IReadOnlyList<string> LoadedScenes => loaded;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single) loaded.Clear();
            loaded.Add(sceneName);
            Debug.Log("SceneManager.LoadScene: " + sceneName + " (" + mode + ")");
        }
    }
}
