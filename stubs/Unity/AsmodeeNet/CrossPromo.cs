// Stand-in for the publisher SDK's cross-promotion plug-in and the app object's analytics and scene transitions
// (AccountManagement.cs holds the app object, CoreApplication), and its trace logger. No analytics service exists
// here: screens are reported to the AnalyticsEvent listeners and logged.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AsmodeeDigital.CrossPromo.Plugin.Domain
{
    public class AnalyticsItem
    {
        public string MetricName { get; set; }

        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();

        public Dictionary<string, object> ToDictionary()
        {
            return new Dictionary<string, object>(Properties);
        }
    }
}

namespace AsmodeeDigital.CrossPromo.Plugin.View
{
    public class CrossPromoView : MonoBehaviour
    {
        public string ScreenNameForAnalytics;
    }
}

namespace AsmodeeDigital.Common.Plugin.Utils
{
    public static class AsmoLogger
    {
        public static void Trace(string module, string message, object details)
        {
            Debug.Log("[" + module + "] " + message + (details == null ? string.Empty : " " + details));
        }
    }
}

namespace AsmodeeNet.Foundation
{
    using AsmodeeDigital.CrossPromo.Plugin.Domain;

    public class AnalyticsManager
    {
        public event Action<AnalyticsItem> AnalyticsEvent;

        public void SetCurrentScreen(string screenName, string origin, object properties)
        {
            var item = new AnalyticsItem { MetricName = "screen_display" };
            item.Properties["screen_current"] = screenName;
            item.Properties["screen_previous"] = origin;
            AnalyticsEvent?.Invoke(item);
        }
    }

    public class SceneTransitionManager
    {
        public enum TransitionType
        {
            None,
            FadeOutIn
        }

        public void DisplayScene(string sceneName, TransitionType transition, float duration)
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
