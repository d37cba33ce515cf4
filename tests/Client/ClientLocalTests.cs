/*
 * Runs the client's command queue, yes/no dialog, new-game rules screen and push-notification
 * start-up on objects built in code. Each test instance points persistentDataPath at its own
 * temporary folder and calls PlayerLoop.Reset at both ends. Where frames matter, the tests advance
 * them with PlayerLoop.Tick or RunFrames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Model;
using Promises;
using Tests.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Client
{
    /// <summary>
    /// The client's local jobs that run without a scene, through the client's own classes on the
    /// engine stand-in. The engine's state is global, so these run one at a time.
    /// </summary>
    [Collection("Engine")]
    public class ClientLocalTests : IDisposable
    {
        /// <summary>
        /// The Guid makes the folder unique to each test instance, so files saved by one test are
        /// not seen by the next. Dispose deletes it with everything in it.
        /// </summary>
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "sxp-tests-" + Guid.NewGuid());

        public ClientLocalTests()
        {
            PlayerLoop.Reset();
            Application.persistentDataPath = dataPath;
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            if (Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
        }

        /// <summary>
        /// A command whose promise the test controls. It is rejected if reject is set, resolved at
        /// once if settleNow is set, and otherwise left pending until the test resolves Promise.
        /// </summary>
        private class Step : ICommand
        {
            public readonly Deferred<Exception> Promise = new Deferred<Exception>();
            private readonly List<string> log;
            private readonly string name;
            private readonly bool settleNow;
            private readonly bool reject;

            public Step(List<string> log, string name, bool settleNow = true, bool reject = false)
            {
                this.log = log;
                this.name = name;
                this.settleNow = settleNow;
                this.reject = reject;
            }

            public Promise<Exception> Execute()
            {
                log.Add(name);
                // reject is checked before settleNow, so a rejecting step never resolves.
                if (reject)
                    Promise.Reject(new Exception(name + " failed"));
                else if (settleNow)
                    Promise.Resolve();
                return Promise;
            }

            public string MessageAsString() { return name; }
        }

        [Fact]
        public void The_command_queue_runs_one_command_at_a_time_displays_first_and_goes_on_after_a_rejection()
        {
            var mm = new GameObject("MessageManager").AddComponent<MessageManager>();
            var log = new List<string>();
            var errors = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
            Application.logMessageReceived += onLog;

            var slow = new Step(log, "display 1", settleNow: false);
            mm.TryDisplay(slow);
            mm.TryRequest(new Step(log, "request"));
            mm.TryInteraction(new Step(log, "interaction", reject: true));
            mm.TryDisplay(new Step(log, "display 2"));
            Assert.Equal(new[] { "display 1" }, log);
            Assert.False(mm.AreQueuesEmpty());

            // No frame is run between this and the assertions, so the queued commands are expected
            // to run during this call: displays first, then the interaction, then the request. The
            // interaction's rejection is expected as a logged error, and the queue still goes on
            // to the request.
            slow.Promise.Resolve();
            // Removed before asserting so the handler does not outlive the test.
            Application.logMessageReceived -= onLog;

            Assert.Equal(new[] { "display 1", "display 2", "interaction", "request" }, log);
            Assert.True(mm.AreQueuesEmpty());
            Assert.Contains(errors, e => e.Contains("interaction failed"));
        }

        [Fact]
        public void A_yes_no_answer_runs_its_own_questions_action_when_another_question_comes_before_the_dialog_has_closed()
        {
            var dialog = new GameObject("YesNo");
            dialog.AddComponent<CanvasGroup>();
            dialog.AddComponent<Image>();
            dialog.AddComponent<zfUGUITweener>();
            var panel = dialog.AddComponent<YesNoActionPanelManager>();
            panel.ContentText = new GameObject("Content").AddComponent<Text>();
            var ran = new List<string>();

            // The first question is answered, and a second one replaces it before any frame runs.
            // After 60 frames only the first answer's action may have run: not its other action,
            // and neither of the second question's.
            panel.Init("Really Menu", () => ran.Add("menu"), () => ran.Add("stay"));
            panel.DoAction1();
            panel.Init("Really quit", () => ran.Add("quit"), () => ran.Add("keep playing"));
            PlayerLoop.RunFrames(60);

            Assert.Equal(new[] { "menu" }, ran);
        }

        private class NewGameMenu : MenuManager
        {
            public SXPAdditionalData Rules() { return (SXPAdditionalData)CreateAdditionalGameData(false); }
        }

        [Fact]
        public void The_optional_rules_chosen_on_the_new_game_screen_are_kept_for_the_next_game()
        {
            var screen = new GameObject("NewGame").AddComponent<SXPNewGameManager>();
            // Gives each public Image field of the screen its own object, since no scene fills
            // them here.
            foreach (var field in typeof(SXPNewGameManager).GetFields().Where(f => f.FieldType == typeof(Image)))
                field.SetValue(screen, new GameObject(field.Name).AddComponent<Image>());
            screen.InvestorBidding = new GameObject("InvestorBidding").AddComponent<Toggle>();
            // Wired by hand, so setting isOn below calls ToggleInvestorBidding.
            screen.InvestorBidding.onValueChanged.AddListener(screen.ToggleInvestorBidding);

            screen.ToggleBonds(true);
            screen.ToggleAdvancedBoard(true);
            screen.ToggleInvestors(true);
            screen.InvestorBidding.isOn = true;
            // Investors is switched off after bidding was switched on, and bidding is then
            // expected to read back as false too.
            screen.ToggleInvestors(false);
            PlayerPrefs.Save();

            // A separate menu object reads the rules after PlayerPrefs.Save. CommoditiesAndTaxes
            // and ForecastDie were never toggled, so they stay false.
            var rules = new GameObject("Menu").AddComponent<NewGameMenu>().Rules();
            Assert.True(rules.Bonds && rules.AdvancedBoard);
            Assert.False(rules.Investors || rules.InvestorBidding || rules.CommoditiesAndTaxes || rules.ForecastDie);
        }

        [Fact]
        public void An_opened_push_notification_ends_the_intro_then_shows_the_running_games()
        {
            new GameObject("LPManager").AddComponent<LPManager>();
            new GameObject("GameHolder").AddComponent<GameHolder>();
            var intro = new GameObject("IntroManager").AddComponent<IntroManager>();
            var menu = new GameObject("MenuManager").AddComponent<MenuManager>();
            menu.RunningGamesScreen = new GameObject("RunningGames");
            menu.RunningGamesScreen.SetActive(false);
            new GameObject("OneSignal").AddComponent<OneSignalInit>();
            // One tick lets the objects made above start before any notification is opened.
            PlayerLoop.Tick();
            var noGame = new Dictionary<string, object> { { "Id", Guid.Empty.ToString() } };

            // The first opening, after a tick, is expected to end the intro but leave the
            // running-games screen hidden.
            OneSignal.OpenNotification(noGame);
            PlayerLoop.Tick();
            Assert.True(intro.acceptcontinue);
            Assert.False(intro.gameObject.activeSelf);
            Assert.False(menu.RunningGamesScreen.activeSelf);

            // The same payload opened again shows the running-games screen at once, with no tick.
            OneSignal.OpenNotification(noGame);
            Assert.True(menu.RunningGamesScreen.activeSelf);
        }
    }
}
