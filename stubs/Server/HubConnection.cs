// Stand-in for one client's SignalR connection to the game server: the transport (BestHTTP's IHubTransport, as
// BestHTTP's Connection.TransportFactory hands it out) that carries the client's hub calls into the server in process
// and the server's stream messages back to the client. The caller is the account of the access token given when
// the connection was made; a connection without a valid token answers every call with a failure (as a hub refuses
// an unauthorized connection). Stream messages are raised as "StreamMessage" (JSON text carrying MessageType) on one
// of the hubs the client has called through, preferring the game's hub.
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Messages;

namespace ServerStub
{
    public sealed class HubConnection : IHubTransport
    {
        private readonly GameServerStub server;
        private readonly List<Hub> hubs = new List<Hub>();
        private readonly object sync = new object();

        internal HubConnection(GameServerStub server, ServerAccount account, string gamePrefix, string refusal)
        {
            this.server = server;
            Account = account;
            GamePrefix = string.IsNullOrEmpty(gamePrefix) ? "sxp" : gamePrefix;
            Refusal = refusal;
        }

        /// <summary>The caller (null when the token was not accepted).</summary>
        public ServerAccount Account { get; }

        public Guid AccountId
        {
            get { return Account == null ? Guid.Empty : Account.Id; }
        }

        /// <summary>The game the client plays (its prefix, from the connection or its ReportOnline).</summary>
        public string GamePrefix { get; internal set; }

        /// <summary>Why every call is refused (null: the connection is accepted).</summary>
        public string Refusal { get; }

        public void Invoke(Hub hub, string method, object[] args, Action<HubCallResult> onResult)
        {
            if (hub != null)
            {
                lock (sync)
                {
                    if (!hubs.Contains(hub))
                        hubs.Add(hub);
                }
            }
            server.Dispatch(this, hub, method, args ?? new object[0], onResult);
        }

        /// <summary>Raises the stream message on one of the client's hubs that still uses this connection.</summary>
        internal void Deliver(string json)
        {
            List<Hub> candidates;
            lock (sync)
                candidates = hubs.OrderBy(h => h.Name != null && h.Name.StartsWith("garvoVoGame", StringComparison.Ordinal) ? 0 : 1).ToList();
            foreach (var hub in candidates)
            {
                if (hub.Transport != this)
                    continue;
                if (hub.Raise(GameServerStub.StreamMessageMethod, json))
                    return;
            }
        }
    }
}
