/*
 * Drives a scripted end-to-end UI test: log in, initialise the social hub for unit testing, then
 * walk through profile, new game, casual game, player selection, play, the created running game
 * and surrender. Each step runs inside the previous promise callback or a Run.After delay. Each
 * step finds scene objects by name, checks that they can be clicked, clicks them and asserts the
 * expected log lines. The running game is looked up through the id in
 * CurrentTestHolder.RequestedGameId, and cleanup removes the game's replay from the account.
 */
using System;
using System.Linq;
using Assets._GarvoVoLibs.Net;
using Assets._GarvoVoSharedScripts.Helpers;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.Base;
using Promises;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.__garvoVoVNext.Identity.IdentityManager;


namespace Assets._GarvoVoLibs.TestHelpers.Tests.Login
{
    /// <summary>
    /// A ScriptableObject so the runner can create it with ScriptableObject.CreateInstance and call
    /// it through ITest.
    /// </summary>
    public class LoginAndCreateNewGame : ScriptableObject, ITest
    {
        /// <summary>
        /// Returns as soon as the login request is issued. The remaining steps run later in
        /// callbacks, so returning does not mean the test has finished.
        /// </summary>
        public void Execute()
        {
            // Looked up once before login and reused when the profile button is clicked after
            // social init succeeds.
            GameObject profilebutton = GameObject.Find("Profile");

            TestUtils.TestIsClickable(profilebutton);
            zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance.RegisterOrLogin().Done(res =>
            {
                // The social hub is initialised with the current game prefix from ParameterHolder;
                // a failure throws from the Fail callback.
                Assets._GarvoVoLibs.Net.Net.Social.UnitTestInit(new StringSignal(zfMonoBehaviourSingleton<ParameterHolder>.Instance.Prefix))
                    .Done(es =>
                    {
                        TestUtils.AssertLogOutput("TEST: LOGIN OK");
                        TestUtils.ClickOnButton(profilebutton);
                        Run.After(5, () =>
                        {
                            GameObject newgame = GameObject.Find("NewGame");
                            TestUtils.TestIsClickable(newgame);
                            TestUtils.ClickOnButton(newgame);
                            TestUtils.AssertLogOutput("TEST: NewGame OK");
                            Run.After(5, () =>
                            {
                                GameObject casualgame = GameObject.Find("CasualGame");

                                TestUtils.TestIsClickable(casualgame);
                                TestUtils.ClickOnButton(casualgame);
                                TestUtils.AssertLogOutput("TEST: Casual menu OK");
                                // With prefix "abv", an extra Continue button is clicked before
                                // waiting for the player list.
                                if (zfMonoBehaviourSingleton<ParameterHolder>.Instance.Prefix == "abv")
                                {
                                    GameObject continueButton = GameObject.Find("Continue");
                                    TestUtils.ClickOnButton(continueButton);
                                }
                                
                                Run.After(5, () =>
                                {
                                    // Name of an instantiated player prefab; only its clickability
                                    // is checked here.
                                    GameObject sampleplayer = GameObject.Find("PlayerDrag(Clone)");
                                   
                                    TestUtils.TestIsClickable(sampleplayer);

                                    zfMonoBehaviourSingleton<ProfileRepo>.Instance.MyFriends.
                                        Done(infos =>
                                        {
                                            // Clones the first MenuPlayer in the scene, gives it
                                            // the first friend from the cached friend list and
                                            // places it in player slot 1. First throws if no
                                            // MenuPlayer or no friend exists.
                                            var playersInScene = FindObjectsOfType<MenuPlayer>();
                                            MenuPlayer instance = Instantiate(playersInScene.First());
                                            instance.GetComponent<MenuPlayer>().FriendInfo = infos.Values.First();
                                            zfMonoBehaviourSingleton<NewGameManager>.Instance.SetPlayer(instance.GetComponent<MenuPlayer>(), 1);
                                            GameObject play = GameObject.Find("Play");
                                            // Play is activated directly so it can be clicked, and
                                            // PlayClicked is invoked on NewGameManager instead of
                                            // through a UI click.
                                            play.SetActive(true);

                                            TestUtils.TestIsClickable(play);

                                            zfMonoBehaviourSingleton<NewGameManager>.Instance.PlayClicked();                    

                                            TestUtils.AssertLogOutput("TEST: Casual start OK");


                                            Run.After(5,  () =>
                                            {
                                                // Running-game objects are named "RunningGame " plus
                                                // the game id, so this needs RequestedGameId to hold
                                                // the created game's id. A miss logs an error, but
                                                // the steps still continue.
                                                GameObject runninggame = GameObject.Find("RunningGame " + CurrentTestHolder.RequestedGameId);
                                                if (runninggame == null)
                                                {
                                                    TestUtils.AssertLogError("Unit Test error: requested game not in running games list");
                                                }
                                                TestUtils.TestIsClickable(runninggame);
                                                TestUtils.ClickOnButton(runninggame);
                                                TestUtils.AssertLogOutput("TEST: Casual create OK");

                                                Run.After(10, () =>
                                                {
                                                    TestUtils.AssertLogOutput("TEST: ingame OK");

                                                    GameObject surrender = GameObject.Find("Surrender");
                                                    TestUtils.TestIsClickable(surrender);
                                                    TestUtils.ClickOnButton(surrender);
                                                    // Captured here so both cleanup branches remove the
                                                    // replay of the game being played.
                                                    Guid gameid = BaseManagerHolder.GameHolder.CurrentGameID();

                                                    Run.After(1, () =>
                                                    {
                                                        // If the confirmation panel offers an action, it is
                                                        // accepted and the replay is removed after a delay.
                                                        // Otherwise the game is surrendered and archived
                                                        // over the network before the replay is removed.
                                                        if (zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.HasAction1())
                                                        {
                                                            //surrendered players have 2 buttons, agree and cancel

                                                            zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.DoAction1();

                                                            Run.After(5, () =>
                                                            {
                                                                Assets._GarvoVoLibs.Net.Net.Social.RemoveReplayFromAccount(new RemoveReplayFromAccountSignal(
                                                                		zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>._.GamePrefix, gameid));
                                                            }); 
                                                        }
                                                        else
                                                        {
                                                            // These calls use RequestedGameId, while replay
                                                            // removal uses the id read from GameHolder. Each
                                                            // call starts only after the previous one resolves.
                                                            Assets._GarvoVoLibs.Net.Net.GameBase.SurrenderGame(new GuidSignal(CurrentTestHolder.RequestedGameId))
                                                                .Done(signal =>
                                                                {
                                                                    Assets._GarvoVoLibs.Net.Net.GameBase.ArchiveGame(new GuidSignal(CurrentTestHolder.RequestedGameId))
                                                                        .Done(emptySignal =>
                                                                        {
                                                                            Assets._GarvoVoLibs.Net.Net.Social.RemoveReplayFromAccount(new RemoveReplayFromAccountSignal(
                                                                                    zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>._.GamePrefix, gameid));
                                                                        });
                                                                });
                                                        }
                                                    });
                                                });
                                            });
                                        });
                                });
                            });
                        });

                    }).Fail(() =>
                    {
                        throw new Exception("Unit test Init on social hub error");
                    });
            }).Fail(res =>
            {
                    // Failed to Connect
                    UnityEngine.Debug.unityLogger.logEnabled = true;

                    // Logging is switched back on just before this so the failure can be reported;
                    // res is appended to the message.
                    throw new Exception("Login Error: " + res);
            });
        }
    }
}
