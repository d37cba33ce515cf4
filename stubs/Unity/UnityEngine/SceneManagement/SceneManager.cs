// Stand-in for the Unity engine's SceneManager: no scenes exist; LoadScene only logs the names asked for.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Debug.Log("SceneManager.LoadScene: " + sceneName + " (" + mode + ")");
        }
    }
}
