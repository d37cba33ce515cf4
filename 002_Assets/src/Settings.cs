/*
 * Test that checks the build settings match the server chosen by WebServiceHelper.BaseUrl,
 * throwing an exception on the first mismatch. A URL containing "live" must equal the exact live
 * URL, with always-new test users and debug build both off. A URL containing "dev" must equal the
 * exact dev URL, with debug build on. A URL containing neither word passes unchecked.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets._GarvoVoLibs.Net;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using UnityEngine;
using Assets.__garvoVoVNext.Identity.IdentityManager;

public class Settings : ScriptableObject, Assets._GarvoVoLibs.TestHelpers.Tests.ITest
{
    public void Execute()
    {
        if (zfMonoBehaviourSingleton<WebServiceHelper>.Instance.BaseUrl.Contains("live"))
        {
            if (zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance.CreateAlwaysNewUserForTesting)
                throw new Exception("garvoVoIdentityManagervNext.Instance.CreateAlwaysNewUserForTesting = true");

            if (zfMonoBehaviourSingleton<WebServiceHelper>.Instance.BaseUrl != "https://live.boardgames.example/")
                throw new Exception("Wrong WebServiceHelper.Instance.BaseUrl: " + zfMonoBehaviourSingleton<WebServiceHelper>.Instance.BaseUrl);

            if (zfMonoBehaviourSingleton<ParameterHolder>.Instance.DebugBuild)
                throw new Exception("ParameterHolder.Instance.DebugBuild set to true on live server");
        }

        if (zfMonoBehaviourSingleton<WebServiceHelper>.Instance.BaseUrl.Contains("dev"))
        {
            if (zfMonoBehaviourSingleton<WebServiceHelper>.Instance.BaseUrl != "https://dev.boardgames.example/")
                throw new Exception("Wrong WebServiceHelper.Instance.BaseUrl: " + zfMonoBehaviourSingleton<WebServiceHelper>.Instance.BaseUrl);

            if(zfMonoBehaviourSingleton<ParameterHolder>.Instance.DebugBuild == false)
                throw new Exception("ParameterHolder.Instance.DebugBuild set to false on dev server");
        }
    }

    /// <summary>
    /// Recursively scans every DLL under Libs, or under 05_Libs when Libs is absent, inside
    /// Application.dataPath. It loads each one, stops at the first that DebugLibDetector flags and
    /// then throws. If neither folder exists, Directory.GetFiles throws.
    /// </summary>
    private void CheckForDebugDLLs()
    {
        string[] dlls;
        if (Directory.Exists(Application.dataPath + "/" + "Libs"))
        {
            dlls = Directory.GetFiles(Application.dataPath + "/" + "Libs", "*.dll", SearchOption.AllDirectories);
        }
        else
        {
            dlls = Directory.GetFiles(Application.dataPath + "/" + "05_Libs", "*.dll", SearchOption.AllDirectories);
        }
		
        bool debugDllInBuild = false;
		
        foreach (var path in dlls)
        {
            // Assembly.LoadFrom loads each file into the current domain; a file that is not a
            // valid assembly throws here.
            Assembly assembly = Assembly.LoadFrom(path);
            if (DebugLibDetector.IsDebugDll(assembly))
            {
                debugDllInBuild = true;
                break;
            }
        }
		
        if (debugDllInBuild)
        {
            throw new Exception("Debug libraries");
        }
    }
}
