using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets._GarvoVoLibs.TestHelpers
{
    /// <summary>
    /// Helpers of the client's own test runner: checks on the scene's UI, clicks, and the log
    /// lines that mark each step as passed or failed.
    /// </summary>
    public static class TestUtils
    {
        public static EventSystem CurrenEventSystem { get; set; }

        public static GraphicRaycaster Raycaster { get; set; }

        public static Camera Cam { get; set; }

        /// <summary>Throws unless the object is shown and has a button that takes clicks.</summary>
        public static void TestIsClickable(GameObject target)
        {
            if (target == null)
                throw new Exception("TEST: object to click not found");
            var button = target.GetComponent<Button>();
            if (!target.activeInHierarchy || button == null || !button.interactable)
                throw new Exception("TEST: " + target.name + " is not clickable");
        }

        public static void ClickOnButton(GameObject target)
        {
            TestIsClickable(target);
            target.GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>Logs that a test step passed.</summary>
        public static void AssertLogOutput(string message)
        {
            Debug.Log(message);
        }

        /// <summary>Logs that a test step failed.</summary>
        public static void AssertLogError(string message)
        {
            Debug.LogError(message);
        }
    }
}
