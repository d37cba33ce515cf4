// Stand-in for BestHTTP's SignalR connection: the client's hubs joined on one server address, opened with the
// player's bearer token. Which transport carries it is BestHTTP's choice; here it is the one TransportFactory makes
// for the connection (a host sets it, e.g. to a server on this machine). With none, Open leaves it without transport.
using System;
using BestHTTP.SignalR.Hubs;

namespace BestHTTP.SignalR
{
    public class Connection
    {
        public Connection(Uri uri, params Hub[] hubs)
        {
            Uri = uri;
            Hubs = hubs ?? new Hub[0];
        }

        /// <summary>Makes the transport of a connection being opened. Null: no server is reachable.</summary>
        public static Func<Connection, IHubTransport> TransportFactory { get; set; }

        public Uri Uri { get; }

        public Hub[] Hubs { get; }

        /// <summary>The bearer token sent when the connection is opened.</summary>
        public string AccessToken { get; set; }

        /// <summary>The transport once opened (null: the connection could not be made).</summary>
        public IHubTransport Transport { get; private set; }

        /// <summary>Makes the transport and gives it to the hubs.</summary>
        public void Open()
        {
            var factory = TransportFactory;
            Transport = factory == null ? null : factory(this);
            foreach (var hub in Hubs)
                hub.Transport = Transport;
        }
    }
}
