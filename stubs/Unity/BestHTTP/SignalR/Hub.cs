// Stand-in for BestHTTP's SignalR client hub: a named hub whose calls go through a pluggable transport
// (IHubTransport) that a connection object sets; the transport reports each call's result back and may invoke the
// handlers registered with On for calls from the server. With no transport a call fails at once (logged).
using System;
using System.Collections.Generic;
using BestHTTP.SignalR.Messages;
using UnityEngine;

namespace BestHTTP.SignalR.Hubs
{
    /// <summary>Carries hub calls to a server; calls onResult (on the PlayerLoop or at once) when the answer is known.</summary>
    public interface IHubTransport
    {
        void Invoke(Hub hub, string method, object[] args, Action<HubCallResult> onResult);
    }

    public class Hub
    {
        readonly Dictionary<string, Action<Hub, object[]>> handlers = new Dictionary<string, Action<Hub, object[]>>();
        IHubTransport transport;

        public Hub(string name) { Name = name; }

        public string Name { get; }

        /// <summary>The transport of every hub that has none of its own.</summary>
        public static IHubTransport DefaultTransport { get; set; }

        /// <summary>This hub's transport (falls back to DefaultTransport).</summary>
        public IHubTransport Transport
        {
            get { return transport ?? DefaultTransport; }
            set { transport = value; }
        }

        /// <summary>Calls the server method; onResult gets the outcome. False when no transport is set (then it failed already).</summary>
        public bool Call(string method, Action<Hub, HubCallResult> onResult, params object[] args)
        {
            var carrier = Transport;
            if (carrier == null)
            {
                Debug.LogError("Hub " + Name + ": no transport for call " + method);
                onResult?.Invoke(this, HubCallResult.Failure(method, args, "No hub transport is set"));
                return false;
            }
            carrier.Invoke(this, method, args ?? new object[0], result => onResult?.Invoke(this, result));
            return true;
        }

        /// <summary>Registers the handler for calls of this method from the server (replacing an earlier one).</summary>
        public void On(string method, Action<Hub, object[]> handler) { handlers[method] = handler; }

        /// <summary>Used by the transport: runs the handler registered for a server call; false if there is none.</summary>
        public bool Raise(string method, params object[] args)
        {
            if (!handlers.TryGetValue(method, out var handler)) return false;
            handler(this, args);
            return true;
        }
    }
}
