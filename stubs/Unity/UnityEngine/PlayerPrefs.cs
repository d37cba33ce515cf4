// Stand-in for the Unity engine's PlayerPrefs: a key/value store kept in the JSON file
// "UnityPlayerPrefs.json" under Application.persistentDataPath, written on every change, read again when that folder changes.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "UnityPlayerPrefs.json";

        sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static readonly object gate = new object();
        static Store store;
        static string loadedFrom;

        /// <summary>The file the values are kept in.</summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        static Store Current()
        {
            var path = FilePath;
            if (store != null && path == loadedFrom) return store;
            loadedFrom = path;
            store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
            return store;
        }

        static void Set<T>(string key, T value, System.Func<Store, Dictionary<string, T>> table)
        {
            lock (gate)
            {
                var s = Current();
                s.ints.Remove(key);
                s.floats.Remove(key);
                s.strings.Remove(key);
                table(s)[key] = value;
                Write();
            }
        }

        static T Get<T>(string key, T defaultValue, System.Func<Store, Dictionary<string, T>> table)
        {
            lock (gate) return table(Current()).TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value, s => s.ints); }
        public static void SetFloat(string key, float value) { Set(key, value, s => s.floats); }
        public static void SetString(string key, string value) { Set(key, value, s => s.strings); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue, s => s.ints); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue, s => s.floats); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue, s => s.strings); }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                var s = Current();
                return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (gate)
            {
                var s = Current();
                s.ints.Remove(key);
                s.floats.Remove(key);
                s.strings.Remove(key);
                Write();
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                Current();
                store = new Store();
                Write();
            }
        }

        /// <summary>
        /// In Unity, Save flushes changes held in memory to disk; here every change is already
        /// written, so Save only loads the store if needed and writes the same values again.
        /// </summary>
        public static void Save()
        {
            lock (gate)
            {
                Current();
                Write();
            }
        }

        static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            var temp = loadedFrom + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(store, Formatting.Indented));
            File.Move(temp, loadedFrom, true);
        }
    }
}
