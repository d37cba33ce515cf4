/*
 * Test helpers for online play. OnlineClient clears the static hubs, resets the player loop and
 * starts a local SxpServer. It then builds the client's scene objects (parameter holder, LPManager
 * and each concrete singleton from the messaging assembly) and ticks the player loop while it
 * waits on conditions or promises. OtherPlayer signs in its own account and connects both of its
 * hubs over one connection. It plays one turn by running RandomAI on a JSON copy of the game and
 * batches the recorded requests as signals in one EndTurnSignal. OnlineClient must be disposed to
 * stop the server and delete its temporary data folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.__garvoVoVNext.Identity.IdentityManager;
using Assets._GarvoVoLibs.Net;
using Assets.Scripts.SXPHubs;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Messages.Messages;
using garvoVo.Logic.SXP.Messages.Signals;
using garvoVo.Logic.SXP.Model;
using Promises;
using ServerStub;
using Tests.Logic;
using UnityEngine;

namespace Tests.Online
{
    /// <summary>
    /// Test helper: the client's boot objects (as the start builds them) against the game-server
    /// and sign-in stand-ins on this machine, and a second player who calls the server's hubs
    /// directly.
    /// </summary>
    public sealed class OnlineClient : IDisposable
    {
        /// <summary>
        /// Each instance gets its own temporary folder as the persistent data path, so saved data
        /// of one test never reaches another; Dispose deletes it.
        /// </summary>
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "sxp-online-" + Guid.NewGuid());
        public readonly SxpServer Server;

        public OnlineClient()
        {
            PlayerLoop.Reset();
            // A fresh start of the app: no hub of an earlier connection is left.
            Net.MatchMaking = null;
            Net.Social = null;
            Net.Achievements = null;
            Net.GameBase = null;
            Net.IAP = null;
            Application.persistentDataPath = dataPath;
            Server = SxpServer.Start();
            // A fixed seed makes the server's games repeatable.
            Server.Game.Seed = 5;
            var parameters = new GameObject("ParameterHolder").AddComponent<ParameterHolder>();
            parameters.Prefix = "sxp";
            parameters.AINames = new[] { "Ada", "Ben" };
            parameters.AIDifficulties = new[] { "Hard", "Random" };
            Server.ConfigureClient(parameters);
            new GameObject("LPManager").AddComponent<LPManager>();
            // Each class that IsSceneSingleton accepts gets its own GameObject named after its
            // type; the two objects built just above are excluded there.
            foreach (var type in typeof(MessageManager).Assembly.GetTypes().Where(IsSceneSingleton))
                new GameObject(type.Name).AddComponent(type);
            // Set before the first tick so that registering creates a new account each time.
            Identity.CreateAlwaysNewUserForTesting = true;
            PlayerLoop.Tick();
        }

        public garvoVoIdentityManagervNext Identity => garvoVoIdentityManagervNext.Instance;

        /// <summary>Registers (a new account, as the client's test mode does) and connects.</summary>
        public Guid LogIn()
        {
            Get(Identity.RegisterOrLogin(), "register or log in");
            // RegisterOrLogin can settle before the hubs exist, so LogIn also waits until
            // Net.Social is set.
            Wait(() => Net.Social != null, "the hubs connected");
            return Identity.garvoVoId;
        }

        public void Wait(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            // Checks the condition, ticks the player loop and sleeps 1 ms between checks, and
            // throws a TimeoutException naming the awaited step after 20 seconds.
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > 20)
                    throw new TimeoutException(what);
                PlayerLoop.Tick();
                Thread.Sleep(1);
            }
        }

        /// <summary>The promise's value once it settled; false for ok when it was rejected.</summary>
        public T Get<T>(Promise<T> promise, string what, bool mustSucceed = true)
        {
            bool done = false, ok = false;
            T value = default(T);
            // Both callbacks store into value; a rejection sets done but leaves ok false, which
            // throws here when mustSucceed is set.
            promise.Done(v => { value = v; ok = done = true; }).Fail(v => { value = v; done = true; });
            Wait(() => done, what);
            if (mustSucceed && !ok)
                throw new Exception(what + " failed: " + JsonHelper.Serialize(value));
            return value;
        }

        public bool Fails<T>(Promise<T> promise, string what)
        {
            bool done = false, failed = false;
            // Waiting ends on either outcome, and the method returns true only for a rejection.
            promise.Done(v => done = true).Fail(v => failed = done = true);
            Wait(() => done, what);
            return failed;
        }

        public void Dispose()
        {
            Server.Dispose();
            PlayerLoop.Reset();
            if (Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
        }

        private static bool IsSceneSingleton(Type type)
        {
            // The parameter holder and LPManager are built by the constructor itself, so they are
            // skipped here.
            if (!type.IsClass || type.IsAbstract || type.ContainsGenericParameters || type == typeof(ParameterHolder) || type == typeof(LPManager))
                return false;
            // Walks the whole base chain, since the singleton base can sit several levels up.
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(zfMonoBehaviourSingleton<>))
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A second player outside the client: his own connection to the server, and his moves for
    /// one turn decided by the rules library's AI on a copy of the game, sent as the client sends
    /// them (the move signals, batched with the end of the turn).
    /// </summary>
    public sealed class OtherPlayer
    {
        public readonly Guid Id;
        public readonly garvoVoGameSXPHub GameHub = new garvoVoGameSXPHub();
        public readonly garvoVoSocialHub Social = new garvoVoSocialHub();

        public OtherPlayer(SxpServer server, string email)
        {
            server.SignIn.RegisterAccount(email, "secret");
            // The sign-in grant gives the account id and the access token used to connect.
            var grant = server.SignIn.SignIn(email, "secret");
            Id = grant.AccountId;
            var connection = server.Connect(grant.AccessToken);
            // Both hubs share the one connection.
            GameHub.Transport = connection;
            Social.Transport = connection;
        }

        public EndTurnSignal PlayTurn(Game game)
        {
            // The AI runs on a serialized copy, so the game passed in stays unchanged.
            var copy = JsonHelper.Deserialize<Game>(JsonHelper.Serialize(game));
            var mm = Scripted.For(copy);
            // Only the copy marks this player as AI, which RunServerAI needs before it will act.
            copy.Players[Id].IsAI = true;
            // Runs the AI while this player is the first awaited and the current action is not the
            // end of turn, which is sent as the EndTurnSignal itself.
            while (copy.AwaitingInputFromPlayers.FirstOrDefault() == Id && !(copy.RoundDescription.ActionToComplete is garvoVo.Logic.SXP.Model.Actions.EndTurnAction))
                new GameLogicController().RunServerAI(copy, mm.Self, new garvoVo.Logic.SXP.AI.RandomAI());
            // Recorded requests that map to no signal give null and are dropped.
            var signals = mm.Recorded.Select(move => ToSignal(move, game.Id)).Where(s => s != null).ToList();
            return new EndTurnSignal { GameId = game.Id, Signals = signals };
        }

        private static IddNetSignal ToSignal(garvoVoMessageBase move, Guid gameId)
        {
            switch (move)
            {
                case RequestCompleteIntegerMessage m: return new RequestCompleteIntegerSignal(gameId, m.Interger);
                case RequestCompleteIntegerListMessage m: return new RequestCompleteIntegerListSignal(gameId, m.IntergerList);
                case RequestCrazyCramerMessage m: return new RequestCrazyCramerSignal { GameId = gameId, StockToMove = m.StockToMove, MoveUp = m.MoveUp };
                case RequestCleverChandaMessage m: return new RequestCleverChandaSignal { GameId = gameId, StockToUpgrade = m.StockToUpgrade, StockToDiscard = m.StockToDiscard, DiscardFromSplit = m.DiscardFromSplit };
                case RequestMayKnowMarthaMessage m: return new RequestMayKnowMarthaSignal { GameId = gameId, TargetPlayer = m.TargetPlayer, TargetIndex = m.TargetIndex };
                // Any other recorded message has no matching signal here.
                default: return null;
            }
        }
    }
}
