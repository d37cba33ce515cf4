/*
 * Shows each achievement as a locked or an unlocked image and reports which state a named
 * achievement is in. The holders assigned in the inspector are indexed by Name on first use. The
 * unlocked image's active flag is the only record of the state, so AchievementSet reads back what
 * SetAchievementIcon last set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UIScripts {
    internal class AchievementsDisplayManager : zfMonoBehaviourSingleton<AchievementsDisplayManager>
    {
        public AchievementHolder[] AchievementIconsList;

        private Dictionary<string, AchievementHolder> AchievementsIconsDict;

        private bool initialized = false;

        /// <summary>
        /// Builds the name lookup once. Both public methods call it first, so it works whichever
        /// one is used first.
        /// </summary>
        private void Init()
        {
            if (this.initialized)
            {
                return;
            } else
            {
                this.initialized = true;
            }

            this.AchievementsIconsDict = new Dictionary<string, AchievementHolder>();
            foreach (AchievementHolder achi in this.AchievementIconsList)
            {
                // Indexer assignment means a duplicate Name keeps the last holder instead of
                // throwing.
                this.AchievementsIconsDict[achi.Name] = achi;
            }

        }

        public void SetAchievementIcon(bool unlocked, string name)
        {
            Init();
            if (this.AchievementsIconsDict.ContainsKey(name))
            {
                this.AchievementsIconsDict[name].LockedImage.SetActive(!unlocked);
                this.AchievementsIconsDict[name].UnlockedImage.SetActive(unlocked);
            } else
            {
                global::_GarvoVoLibs.Db.LogWarning("Achievementsmanager doesn't know: " + name);
            }
        }

        public bool AchievementSet(string name)
        {
            Init();
            try
            {
                return AchievementsIconsDict[name].UnlockedImage.activeSelf;
            } catch (System.Collections.Generic.KeyNotFoundException e)
            {
                global::_GarvoVoLibs.Db.LogError("Couldnt find: " + name);
                // An unknown name is logged and the KeyNotFoundException reaches the caller, while
                // SetAchievementIcon only warns.
                throw e;
            }
            
        }
    }

    [Serializable]
    public class AchievementHolder
    {
        public string Name;
        public GameObject LockedImage;
        public GameObject UnlockedImage;
    }
}
