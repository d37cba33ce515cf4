using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.Model;
using UnityEngine;

namespace UnityHost
{
    /// <summary>
    /// Plays the engine's part for the client and no more: builds the boot objects with the
    /// client's own components (ParameterHolder first, as its ScriptOrder asks), runs the player
    /// loop and opens a local game against the AI the way the new-game screen does. No scene
    /// exists, so the scene-wired fields stay empty.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The client logs what fails (a component's start, a rejected command); with no scene
            // these are the scene-wired fields it reads. HOST_TRACE=1 prints where.
            var failures = new List<string>();
            var trace = Environment.GetEnvironmentVariable("HOST_TRACE") != null;
            Application.logMessageReceived += (text, stack, type) =>
            {
                if (type != LogType.Error && type != LogType.Exception)
                    return;
                failures.Add(text);
                if (trace)
                    Console.WriteLine(stack);
            };
            Boot();

            // The new-game screen's result: one player here, two AIs; AlwaysAI lets the AI play
            // the local seat too, so the game runs without input.
            AIHolder.Instance.AlwaysAI = true;
            var seats = new List<PlayerIdNamePic>
            {
                new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "You", ImageUrl = "sxp_STD" },
                new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "Ada (Hard)", ImageUrl = "AI_1" },
                new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "Ben (Hard)", ImageUrl = "AI_2" }
            };
            var menu = (MenuManager)MenuScreenManagerBase<Game, Player, Statistics>.Instance;
            menu.StartLocalGame(GameType.Local2Players, seats, new[] { seats[1].Id, seats[2].Id }, new[] { seats[0].Id }, 0);

            Game game = null;
            GamePhase shown = (GamePhase)(-1);
            PlayerLoop.RunUntil(() =>
            {
                game = GameHolder.Instance.GetCurrentGameData()?.Data;
                if (game != null && game.Phase != shown)
                {
                    shown = game.Phase;
                    Console.WriteLine("Round {0}: {1}", game.CurrentRoundIndex, shown);
                }
                return game != null && game.MetaGameInfos.GameEnded;
            }, 200000, 0.05f);

            Console.WriteLine("{0} failures logged (scene-wired fields the engine's scene would set).", failures.Count);
            if (game == null || !game.MetaGameInfos.GameEnded)
            {
                Console.WriteLine("The local game stopped in {0}; last failure: {1}",
                    game == null ? "its start (DisplayStartGameCommand)" : "round " + game.CurrentRoundIndex + ", " + game.Phase,
                    failures.LastOrDefault());
                return 0;
            }
            foreach (var player in game.Players.Values.OrderByDescending(p => p.Cash))
                Console.WriteLine("{0,-12} cash {1,4}", player.Name, player.Cash);
            return 0;
        }

        /// <summary>
        /// Creates the boot objects with their components, inactive; calls wire on each (as a scene's
        /// deserialisation fills the fields before Awake), then activates them in the same order.
        /// </summary>
        public static void Boot(Action<GameObject> wire = null)
        {
            var objects = new List<GameObject>();
            var parameters = Create<ParameterHolder>(objects);
            parameters.Prefix = "sxp";
            parameters.GUIMovementDuration = 0.2f;
            parameters.AINames = new[] { "Ada", "Ben", "Cleo", "Dan" };
            parameters.AIDifficulties = new[] { "Hard", "Random" };
            Create<LPManager>(objects);

            // Every other manager of the client is a scene singleton: one object each.
            var singletons = typeof(MessageManager).Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && IsSingleton(t)
                            && t != typeof(ParameterHolder) && t != typeof(LPManager))
                .OrderBy(t => t.Name);
            foreach (var type in singletons)
                Create<MonoBehaviour>(objects, type);

            var aiHolder = objects.Single(o => o.GetComponent<AIHolder>() != null).transform;
            Create<StandardAI>(objects).transform.SetParent(aiHolder);
            Create<RandomAI>(objects).transform.SetParent(aiHolder);
            foreach (var go in objects)
                wire?.Invoke(go);
            foreach (var go in objects)
                go.SetActive(true);
            PlayerLoop.RunFrames(2);
        }

        private static T Create<T>(List<GameObject> objects, Type type = null) where T : MonoBehaviour
        {
            var go = new GameObject((type ?? typeof(T)).Name);
            go.SetActive(false);
            objects.Add(go);
            return (T)go.AddComponent(type ?? typeof(T));
        }

        private static bool IsSingleton(Type type)
        {
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(zfMonoBehaviourSingleton<>))
                    return true;
            }
            return false;
        }
    }
}
