using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Messages.Messages;
using garvoVo.Logic.SXP.Model;

namespace Tests.Logic
{
    using RandomAI = garvoVo.Logic.SXP.AI.RandomAI;
    using StandardAI = garvoVo.Logic.SXP.AI.StandardAI;

    /// <summary>
    /// Test helper: creates games and plays them through the library's own managers.
    /// </summary>
    public static class Play
    {
        public static List<PlayerIdNamePic> Seats(int count)
        {
            return Enumerable.Range(0, count)
                .Select(i => new PlayerIdNamePic { Id = Guid.NewGuid(), Name = "P" + i, ImageUrl = "pic" + i })
                .ToList();
        }

        public static Game NewGame(int players, bool rules, int seed = 7, bool investorBidding = true)
        {
            return GameLogicController.CreateNewGame(GameType.Local2Players, Guid.NewGuid(), 5, Seats(players),
                rules, rules, rules, rules, rules, rules && investorBidding, seed);
        }

        /// <summary>
        /// Starts the game on a scripted manager and answers with RandomAI until stop() holds.
        /// </summary>
        public static Scripted Until(Game game, Func<bool> stop, int aiSeed = 1)
        {
            var mm = Scripted.For(game);
            new GameLogicController().StartGame(game, mm.Self);
            mm.Answer(new RandomAI(), aiSeed, stop);
            return mm;
        }

        /// <summary>Hands the player the investor, taking it from whoever held it.</summary>
        public static void Own(Game game, Guid player, InvestorType investor)
        {
            foreach (var p in game.Players.Values)
                p.Investors.Remove(investor);
            game.Players[player].Investors.Add(investor);
        }

        /// <summary>Plays to the first supply phase and hands the first seat Maverick Mark and Wise Warren.</summary>
        public static Scripted ToSupplyWithMaverickAndWarren(Game game)
        {
            var mm = Until(game, () => game.Phase == GamePhase.SupplyPhase);
            Own(game, game.PlayerGuidsSorted[0], InvestorType.MaverickMark);
            Own(game, game.PlayerGuidsSorted[0], InvestorType.WiseWarren);
            return mm;
        }

        /// <summary>
        /// Plays the whole game with one AI through AIMessageManager, as a headless caller does.
        /// </summary>
        public static AIMessageManager ToEnd(Game game, ISXPAI ai)
        {
            var mm = new AIMessageManager { game = game, Ai = ai, Verbose = false };
            new GameLogicController().StartGame(game, mm);
            for (int i = 0; !game.MetaGameInfos.GameEnded; i++)
            {
                if (i > 100000) throw new Exception("game did not end");
                mm.RunNextQueuedCommand();
            }
            return mm;
        }
    }

    /// <summary>
    /// A message manager that holds each interaction until the test answers it (itself, or with
    /// an AI that decides on a snapshot with its own generator), applies every request to the game
    /// and records it as the Request*Message a server would store.
    /// </summary>
    public class Scripted : DispatchProxy
    {
        public Game Game;
        public ISXPMessageManager Self;
        public readonly Queue<KeyValuePair<string, object[]>> Pending = new Queue<KeyValuePair<string, object[]>>();
        public readonly List<garvoVoMessageBase> Recorded = new List<garvoVoMessageBase>();
        public readonly List<KeyValuePair<string, object[]>> Displayed = new List<KeyValuePair<string, object[]>>();
        /// <summary>False for a record-only manager, as the server's end-turn switch needs.</summary>
        public bool Apply = true;

        public static Scripted For(Game game)
        {
            var mm = Create<ISXPMessageManager, Scripted>();
            var scripted = (Scripted)(object)mm;
            scripted.Game = game;
            scripted.Self = mm;
            return scripted;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (method.Name.StartsWith("Display"))
                Displayed.Add(new KeyValuePair<string, object[]>(method.Name, args));
            else if (method.Name.StartsWith("Interaction"))
                Pending.Enqueue(new KeyValuePair<string, object[]>(method.Name, args));
            else if (method.Name.StartsWith("Request"))
            {
                var type = typeof(RequestEndTurnMessage).Assembly.GetType(typeof(RequestEndTurnMessage).Namespace + "." + method.Name + "Message");
                Recorded.Add((garvoVoMessageBase)Activator.CreateInstance(type, args));
                if (!Apply) return null;
                var logic = typeof(GameLogicController).GetMethod(method.Name, BindingFlags.Public | BindingFlags.Static);
                var call = new List<object> { Game, args[0], Self };
                call.AddRange(args.Skip(1));
                try { logic.Invoke(null, call.ToArray()); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
            return null;
        }

        /// <summary>
        /// Answers the held interactions with the AI until none is left or the game has ended.
        /// </summary>
        public void Answer(ISXPAI ai, int aiSeed = 1, Func<bool> stop = null)
        {
            var random = new CoreClrRandom(aiSeed);
            while (Pending.Count > 0 && !Game.MetaGameInfos.GameEnded && (stop == null || !stop()))
            {
                var next = Pending.Dequeue();
                var view = new Game(Game) { RandGenerator = random };
                var name = next.Key == "InteractionInvestorBid" ? "DoBid" : "Do" + next.Key.Substring("Interaction".Length);
                var args = new List<object> { view, Self };
                args.AddRange(next.Value);
                try { typeof(ISXPAI).GetMethod(name).Invoke(ai, args.ToArray()); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
        }
    }
}
