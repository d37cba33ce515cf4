/*
 * Stores key-value settings in two ways. The static PPrefs methods pass every call straight to
 * Unity's PlayerPrefs. The nested DiscPrefs keeps its own string dictionary that mirrors a JSON
 * file. It loads that file, or creates it, when constructed. It then rewrites the file after each
 * change.
 */
using System.Collections.Generic;
using UnityEngine;

public class PPrefs
{
    /// <summary>
    /// Built with the class's static fields; its constructor reads or creates the JSON file at that
    /// point.
    /// </summary>
    private static DiscPrefs discPrefs = new DiscPrefs();

    class DiscPrefs
    {
        string prefsfilename = "playerprefs.json";
        /// <summary>
        /// Holds every value as a string; ints and floats are stored as their ToString text and
        /// parsed back on read.
        /// </summary>
        Dictionary<string, string> prefs = new Dictionary<string, string>();

        public DiscPrefs()
        {
            LoadPrefsFromDisc();
        }

        void LoadPrefsFromDisc()
        {
            // When the file is missing, saving the current empty dictionary first gives the read
            // below a file to load.
            if (UnifiedIO.File.Exists(prefsfilename) == false)
            {
                SavePrefsToDisc();
            }


            var t = UnifiedIO.File.ReadText(prefsfilename);
            prefs = Assets._GarvoVoLibs.Net.JsonHelper.Deserialize<Dictionary<string, string>>(t);
        }

        /// <summary>
        /// Rewrites the whole file from the dictionary, so each setter and delete persists
        /// immediately.
        /// </summary>
        void SavePrefsToDisc()
        {
            var tosave = Assets._GarvoVoLibs.Net.JsonHelper.Serialize(prefs);
            UnifiedIO.File.WriteText(prefsfilename, tosave);
        }

        public void DeleteKey(string key)
        {
            prefs.Remove(key);
            SavePrefsToDisc();
        }

        public void SetString(string key, string value)
        {
            prefs[key] = value;
            SavePrefsToDisc();
        }

        public bool HasKey(string key)
        {
            return prefs.ContainsKey(key);
        }

        public string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        /// <summary>
        /// Falls back to the default only when the key is absent; a stored empty string is returned
        /// as it is.
        /// </summary>
        internal string GetString(string key, string defaultvalue)
        {
            string r = defaultvalue;
            if (prefs.ContainsKey(key))
            {
                r = prefs[key];
            }

            return r;
        }

        public void DeleteAll()
        {
            prefs.Clear();
            SavePrefsToDisc();
        }

        public int GetInt(string key, int defaultvalue)
        {
            int r = defaultvalue;
            if (prefs.ContainsKey(key))
            {
                // A stored value that is not an integer makes int.Parse throw rather than yield
                // the default.
                r = int.Parse(prefs[key]);
            }
            return r;
        }

        public void SetInt(string key, int value)
        {
            prefs[key] = value.ToString();
            SavePrefsToDisc();
        }

        public float GetFloat(string key, float defaultvalue)
        {
            float r = defaultvalue;
            if (prefs.ContainsKey(key))
            {
                // float.Parse reads with the current culture, which is the same format SetFloat
                // writes with value.ToString().
                r = float.Parse(prefs[key]);
            }
            return r;
        }

        public void SetFloat(string key, float value)
        {
            prefs[key] = value.ToString();
            SavePrefsToDisc();
        }
    }

    public PPrefs()
    {
    }

    /// <summary>
    /// Each static member forwards unchanged to PlayerPrefs and keeps its defaults, such as the
    /// empty string from the one-argument GetString.
    /// </summary>
    public static void DeleteKey(string key) {
        PlayerPrefs.DeleteKey(key);
    }


    public static void SetString(string key,string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public static string GetString(string key,string defaultvalue)
    {
        return PlayerPrefs.GetString(key, defaultvalue);
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }

    public static int GetInt(string key, int defaultvalue)
    {
        return PlayerPrefs.GetInt(key, defaultvalue);
    }

    public static void SetInt(string key,int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static float GetFloat(string key, float defaultvalue)
    {
        return PlayerPrefs.GetFloat(key, defaultvalue);
    }


    /// <summary>
    /// Forces PlayerPrefs to write pending changes to disk now instead of waiting for Unity to save
    /// them.
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.Save();
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }
}
