// Stand-in for the game's whole backend on this machine: the sign-in service and the game server with their web
// front on 127.0.0.1 (a free port), started and stopped by code. A host or a test starts it, points the client at it
// (ConfigureClient: ParameterHolder's BaseUrl, TokenEndpoint, ClientId, ClientSecret, GameApi and the transport
// of BestHTTP's hub connections) and disposes it at the end.
using System;
using BestHTTP.SignalR;

namespace ServerStub
{
    public sealed class SxpServer : IDisposable
    {
        private SxpServer()
        {
            SignIn = new SignInServiceStub();
            Game = new GameServerStub(SignIn);
            Web = new LoopbackWebServer();
            SignIn.AttachTo(Web);
            Game.AttachTo(Web);
        }

        /// <summary>Starts the backend: the web front on 127.0.0.1 (port 0: a free one).</summary>
        public static SxpServer Start(int port = 0)
        {
            var server = new SxpServer();
            server.Web.Start(port);
            return server;
        }

        public SignInServiceStub SignIn { get; }

        public GameServerStub Game { get; }

        public LoopbackWebServer Web { get; }

        /// <summary>"http://127.0.0.1:PORT/": ParameterHolder.BaseUrl / WebServiceHelper.BaseUrl.</summary>
        public string BaseUrl
        {
            get { return Web.BaseUrl; }
        }

        /// <summary>
        /// Points the client at this backend: the parameter holder's web address, token endpoint and client
        /// credentials, and the transport of BestHTTP's hub connections (to this game server).
        /// </summary>
        public void ConfigureClient(ParameterHolder parameters)
        {
            if (parameters != null)
            {
                parameters.BaseUrl = BaseUrl;
                parameters.TokenEndpoint = SignIn.TokenEndpoint;
                parameters.ClientId = SignIn.ClientId;
                parameters.ClientSecret = SignIn.ClientSecret;
                parameters.GameApi = SignIn.GameApiScope;
            }
            Connection.TransportFactory = Game.CreateTransport;
        }

        /// <summary>A hub connection for the access token (for a test that calls the hubs without SRManager).</summary>
        public HubConnection Connect(string accessToken, string gamePrefix = "sxp")
        {
            return Game.Connect(accessToken, gamePrefix);
        }

        /// <summary>Stops the web front and unplugs BestHTTP's transport factory if it is this server's.</summary>
        public void Dispose()
        {
            Web.Stop();
            var factory = Connection.TransportFactory;
            if (factory != null && factory.Target == Game)
                Connection.TransportFactory = null;
        }
    }
}
