/*
 * Unity component that clears stored preferences, loads the "game" scene additively, and runs the
 * Settings check and then the login test. Two Run.After delays of 5 separate scene loading from
 * the later setup. The first switches singletons into unit-testing mode and skips intros; the
 * second wires TestUtils to the scene's EventSystem, GraphicRaycaster and main camera.
 */
using Assets._GarvoVoLibs.Net;
using Assets._GarvoVoSharedScripts.Helpers;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using UnityEngine;
using UnityEngine.Experimental.UIElements;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Assets.__garvoVoVNext.Identity.IdentityManager;


public class TestRunner : MonoBehaviour
{

    private void Start()
    {
        PPrefs.DeleteAll();

        SceneManager.LoadScene("game", LoadSceneMode.Additive);

        Assets._GarvoVoLibs.TestHelpers.Tests.Login.LoginAndCreateNewGame logintest =
            ScriptableObject.CreateInstance<Assets._GarvoVoLibs.TestHelpers.Tests.Login.LoginAndCreateNewGame>();
        Settings settingstest = ScriptableObject.CreateInstance<Settings>();
        Run.After(5, () =>
        {
            zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance.DisableSteam = true;
            zfMonoBehaviourSingleton<ParameterHolder>.Instance.IsAsmodee = false;
            zfMonoBehaviourSingleton<ParameterHolder>.Instance.IsDRARINIX = false;
            zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance.UnitTestingMode = true;
            BaseManagerHolder.IntroManager.SkipAll();
            Run.After(5, () =>
            {
                Assets._GarvoVoLibs.TestHelpers.TestUtils.CurrenEventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
                Assets._GarvoVoLibs.TestHelpers.TestUtils.Raycaster = FindObjectOfType<UnityEngine.UI.GraphicRaycaster>();
                Assets._GarvoVoLibs.TestHelpers.TestUtils.Cam = Camera.main;
                // Settings runs first and throws on a mismatch, which stops the login test from
                // starting. TestUtils must be wired before any click.
                settingstest.Execute();
                logintest.Execute();
            } );
        } );
    }
}
