// Stand-in for the game server (the SignalR hubs garvoVoGameSXPHub, garvoVoSocialHub, garvoVoMatchMakingHub,
// garvoVoAchievementsHub, garvoVoIAPHub, and the game backend's web API commands), answered in process. A client
// connection is a HubConnection (the transport BestHTTP's Connection.TransportFactory hands out); each call arrives
// as (hub, method, [signal as JSON, call id]), is read with the client's JSON settings, carried out on the state
// the clients' own calls built (accounts, friends, games driven by the rules library's server hooks, chat threads,
// statistics), and answered with the reply signal as JSON. Answers and stream messages reach the client on the
// Unity stand-in's player loop (the next frame), as a network answer would; DeliverOnPlayerLoop = false delivers
// them at once instead. A call id that succeeded before on the same connection gets that answer again (a retried
// call is not carried out twice).
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SignalR;
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Messages;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;

namespace ServerStub
{
    /// <summary>A refusal the caller gets as the call's failure.</summary>
    public sealed class HubRefusal : Exception
    {
        public HubRefusal(string message) : base(message)
        {
        }
    }

    public sealed partial class GameServerStub
    {
        /// <summary>The method under which stream messages are raised on the client's hubs.</summary>
        public const string StreamMessageMethod = "StreamMessage";

        public const string GameHubName = "garvoVoGameSXPHub";
        public const string SocialHubName = "garvoVoSocialHub";
        public const string MatchMakingHubName = "garvoVoMatchMakingHub";
        public const string AchievementsHubName = "garvoVoAchievementsHub";
        public const string IAPHubName = "garvoVoIAPHub";

        private readonly object sync = new object();
        private readonly SignInServiceStub signIn;
        private readonly GameLogicController controller = new GameLogicController();
        private readonly Dictionary<string, Func<HubCall, object>> methods = new Dictionary<string, Func<HubCall, object>>(StringComparer.Ordinal);
        private readonly List<HubConnection> connections = new List<HubConnection>();
        private readonly Dictionary<Guid, PlayerState> players = new Dictionary<Guid, PlayerState>();
        private readonly Dictionary<Guid, ServerGame> games = new Dictionary<Guid, ServerGame>();
        private readonly Dictionary<HubConnection, Dictionary<string, HubCallResult>> answered = new Dictionary<HubConnection, Dictionary<string, HubCallResult>>();
        private Random random;
        private int? seed;

        public GameServerStub(SignInServiceStub signIn)
        {
            this.signIn = signIn ?? throw new ArgumentNullException(nameof(signIn));
            random = new Random();
            RegisterGameHub();
            RegisterSocialHub();
            RegisterOtherHubs();
        }

        /// <summary>The sign-in service whose accounts and tokens this server accepts.</summary>
        public SignInServiceStub SignIn
        {
            get { return signIn; }
        }

        /// <summary>
        /// Seeds the server's own choices (game seeds, seat order of matched games) for reproducible runs; null:
        /// unseeded.
        /// </summary>
        public int? Seed
        {
            get { return seed; }
            set
            {
                lock (sync)
                {
                    seed = value;
                    random = value.HasValue ? new Random(value.Value) : new Random();
                }
            }
        }

        /// <summary>The server's clock (UTC) for turn deadlines and time stamps; a test may move it on.</summary>
        public Func<DateTime> Clock { get; set; } = () => DateTime.UtcNow;

        /// <summary>true: answers and stream messages reach the client on the next frame of the player loop; false: at once.</summary>
        public bool DeliverOnPlayerLoop { get; set; } = true;

        /// <summary>The ELO every account starts with.</summary>
        public int StartElo { get; set; } = 1000;

        /// <summary>What IAPVersion answers.</summary>
        public int IAPVersion { get; set; } = 1;

        /// <summary>Whenever the server notes something (refused calls, games created and ended).</summary>
        public event Action<string> Logged;

        #region Connections

        /// <summary>The transport for BestHTTP's Connection.TransportFactory: a connection for its access token.</summary>
        public IHubTransport CreateTransport(Connection connection)
        {
            return Open(connection.AccessToken, "sxp");
        }

        /// <summary>A connection for the access token (for a test that calls the hubs directly).</summary>
        public HubConnection Connect(string accessToken, string gamePrefix = "sxp")
        {
            return Open(accessToken, gamePrefix);
        }

        private HubConnection Open(string accessToken, string gamePrefix)
        {
            var account = signIn.ValidateAccessToken(accessToken);
            string refusal = null;
            if (account == null)
                refusal = string.IsNullOrEmpty(accessToken) ? "Unauthorized: no access token" : "Unauthorized: the access token is not valid";
            var connection = new HubConnection(this, account, gamePrefix, refusal);
            lock (sync)
            {
                if (account != null)
                {
                    State(account.Id);
                    connections.Add(connection);
                }
                Note(account == null ? "connection refused: " + refusal : "connected " + Describe(account.Id));
            }
            return connection;
        }

        #endregion

        #region Calls

        /// <summary>One hub call under way.</summary>
        internal sealed class HubCall
        {
            public HubConnection Connection;
            public string Hub;
            public string Method;
            public string Json;
            public string CallId;
            public readonly List<Action> Outbox = new List<Action>();

            public Guid Caller
            {
                get { return Connection.AccountId; }
            }

            public string Prefix
            {
                get { return Connection.GamePrefix; }
            }

            public T Signal<T>() where T : class
            {
                T signal;
                try
                {
                    signal = ServerJson.Read<T>(Json);
                }
                catch (Exception e)
                {
                    throw new HubRefusal("The signal could not be read as " + typeof(T).Name + ": " + e.Message);
                }
                if (signal == null)
                    throw new HubRefusal("No " + typeof(T).Name + " was sent");
                return signal;
            }
        }

        private void On(string hub, string method, Func<HubCall, object> handler)
        {
            methods[hub + "." + method] = handler;
        }

        internal void Dispatch(HubConnection connection, Hub hub, string method, object[] args, Action<HubCallResult> onResult)
        {
            var call = new HubCall
            {
                Connection = connection,
                Hub = hub?.Name,
                Method = method,
                Json = args.Length > 0 ? AsJson(args[0]) : null,
                CallId = args.Length > 1 && args[1] != null ? args[1].ToString() : null
            };

            HubCallResult result;
            lock (sync)
                result = Execute(call, args);

            if (onResult != null)
                Post(() => onResult(result));
            foreach (var push in call.Outbox)
                Post(push);
        }

        private HubCallResult Execute(HubCall call, object[] args)
        {
            var connection = call.Connection;
            if (connection.Refusal != null)
                return HubCallResult.Failure(call.Method, args, connection.Refusal);

            Dictionary<string, HubCallResult> earlier;
            if (!answered.TryGetValue(connection, out earlier))
            {
                earlier = new Dictionary<string, HubCallResult>(StringComparer.Ordinal);
                answered[connection] = earlier;
            }
            HubCallResult result;
            if (call.CallId != null && earlier.TryGetValue(call.CallId, out result))
                return result;

            Func<HubCall, object> handler;
            if (call.Hub == null || !methods.TryGetValue(call.Hub + "." + call.Method, out handler))
            {
                result = HubCallResult.Failure(call.Method, args, "Unknown hub method " + call.Hub + "." + call.Method);
                Note("refused " + call.Hub + "." + call.Method + ": unknown method");
            }
            else
            {
                try
                {
                    var reply = handler(call);
                    result = HubCallResult.Success(call.Method, args, ServerJson.Write(reply));
                }
                catch (HubRefusal e)
                {
                    call.Outbox.Clear();
                    result = HubCallResult.Failure(call.Method, args, e.Message);
                    Note("refused " + call.Hub + "." + call.Method + " of " + Describe(call.Caller) + ": " + e.Message);
                }
                catch (Exception e)
                {
                    call.Outbox.Clear();
                    result = HubCallResult.Failure(call.Method, args, e.GetType().Name + ": " + e.Message);
                    Note("failed " + call.Hub + "." + call.Method + " of " + Describe(call.Caller) + ": " + e);
                }
            }

            if (call.CallId != null && result.IsSuccess)
            {
                if (earlier.Count >= 500)
                    earlier.Clear();
                earlier[call.CallId] = result;
            }
            return result;
        }

        private static string AsJson(object value)
        {
            if (value == null)
                return null;
            var text = value as string;
            return text ?? ServerJson.Write(value);
        }

        /// <summary>Hands an answer or a stream message to the client: on the player loop, or at once.</summary>
        private void Post(Action delivery)
        {
            if (DeliverOnPlayerLoop)
            {
                Run.After(0f, delivery);
                return;
            }
            try
            {
                delivery();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>Runs a change that a test makes on the server and delivers what it streams.</summary>
        private T Change<T>(Func<List<Action>, T> change)
        {
            var outbox = new List<Action>();
            T result;
            lock (sync)
                result = change(outbox);
            foreach (var push in outbox)
                Post(push);
            return result;
        }

        /// <summary>Streams the message to every open connection of the account (except one).</summary>
        private void Push(Guid accountId, garvoVoMessageBase message, List<Action> outbox, HubConnection except = null)
        {
            string json = null;
            foreach (var connection in connections.Where(c => c.AccountId == accountId && c != except).ToList())
            {
                if (json == null)
                    json = ServerJson.Write(message);
                var text = json;
                outbox.Add(() => connection.Deliver(text));
            }
        }

        #endregion

        #region Accounts

        /// <summary>What the server keeps of an account (made on first use).</summary>
        public PlayerState State(Guid accountId)
        {
            lock (sync)
            {
                PlayerState state;
                if (!players.TryGetValue(accountId, out state))
                {
                    if (signIn.FindAccount(accountId) == null)
                        return null;
                    state = new PlayerState(accountId);
                    players[accountId] = state;
                }
                return state;
            }
        }

        private PlayerState RequireState(Guid accountId)
        {
            var state = State(accountId);
            if (state == null)
                throw new HubRefusal("Unknown account " + accountId);
            return state;
        }

        #endregion

        private void Note(string text)
        {
            var line = Clock().ToString("HH:mm:ss.fff") + " " + text;
            var logged = Logged;
            if (logged != null)
                logged(line);
        }

        private string Describe(Guid accountId)
        {
            var account = signIn.FindAccount(accountId);
            return account == null ? accountId.ToString() : account.DisplayName + " (" + accountId.ToString().Substring(0, 8) + ")";
        }
    }
}
