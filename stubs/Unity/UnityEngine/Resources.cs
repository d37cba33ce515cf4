// Stand-in for the Unity engine's Resources and ScriptableObject. No assets exist: Load gives a blank placeholder
// of the asked type, named by its path (a GameObject "prefab" outside the scene, with the component if one was asked).
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(GameObject)) return new GameObject(path, true);
            if (typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return new GameObject(path, true).AddComponent(systemTypeInstance);
            }
            var placeholder = (Object)Activator.CreateInstance(systemTypeInstance, true);
            placeholder.name = path;
            return placeholder;
        }

        public static void UnloadUnusedAssets() { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            instance.name = "";
            return instance;
        }
    }
}
