// Stand-in for the web front of the game's backend (the sign-in service's token endpoint and the web API): a small
// HTTP server (System.Net.HttpListener) bound to 127.0.0.1 on a free port, started and stopped by code. Each request
// goes to the handler registered for its path; the base URL (with its trailing slash) is what a host sets as
// ParameterHolder.BaseUrl / WebServiceHelper.BaseUrl.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ServerStub
{
    /// <summary>One HTTP request as a handler sees it.</summary>
    public sealed class WebRequest
    {
        public string Method { get; set; }

        /// <summary>The path without the leading slash, e.g. "api/RegisterAccountCommand".</summary>
        public string Path { get; set; }

        public string ContentType { get; set; }

        public string Body { get; set; }

        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The token of an "Authorization: Bearer ..." header, null without one.</summary>
        public string BearerToken
        {
            get
            {
                string value;
                if (!Headers.TryGetValue("Authorization", out value) || value == null)
                    return null;
                value = value.Trim();
                return value.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? value.Substring(7).Trim() : null;
            }
        }
    }

    /// <summary>The answer to a request: a status and a JSON body.</summary>
    public sealed class WebResponse
    {
        public WebResponse(int status, string json)
        {
            Status = status;
            Json = json;
        }

        public int Status { get; }

        public string Json { get; }
    }

    /// <summary>
    /// An HTTP server on the loopback address. Handlers are registered by path (case-insensitive) or by path
    /// prefix; a request without a handler gets 404. Handlers run on the thread pool.
    /// </summary>
    public sealed class LoopbackWebServer : IDisposable
    {
        private readonly Dictionary<string, Func<WebRequest, WebResponse>> routes = new Dictionary<string, Func<WebRequest, WebResponse>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<KeyValuePair<string, Func<WebRequest, WebResponse>>> prefixRoutes = new List<KeyValuePair<string, Func<WebRequest, WebResponse>>>();
        private readonly object sync = new object();
        private HttpListener listener;
        private Task loop;
        private int pending;

        /// <summary>The port it listens on (0 while stopped).</summary>
        public int Port { get; private set; }

        /// <summary>"http://127.0.0.1:PORT/" while running, null while stopped.</summary>
        public string BaseUrl
        {
            get { return Port == 0 ? null : "http://127.0.0.1:" + Port + "/"; }
        }

        public bool IsRunning
        {
            get { return listener != null && listener.IsListening; }
        }

        /// <summary>The handler of requests to exactly this path (without the leading slash).</summary>
        public void Route(string path, Func<WebRequest, WebResponse> handler)
        {
            lock (sync)
                routes[Trim(path)] = handler;
        }

        /// <summary>The handler of requests whose path starts with this prefix (when no exact route matches).</summary>
        public void RoutePrefix(string prefix, Func<WebRequest, WebResponse> handler)
        {
            lock (sync)
                prefixRoutes.Add(new KeyValuePair<string, Func<WebRequest, WebResponse>>(Trim(prefix), handler));
        }

        /// <summary>Starts listening on a free port of 127.0.0.1 (port 0) or on the given one.</summary>
        public void Start(int port = 0)
        {
            if (IsRunning)
                return;
            Exception last = null;
            for (int attempt = 0; attempt < 10; attempt++)
            {
                int chosen = port != 0 ? port : FreePort();
                var candidate = new HttpListener();
                candidate.Prefixes.Add("http://127.0.0.1:" + chosen + "/");
                try
                {
                    candidate.Start();
                }
                catch (HttpListenerException e)
                {
                    last = e;
                    candidate.Close();
                    if (port != 0)
                        break;
                    continue;
                }
                listener = candidate;
                Port = chosen;
                loop = Task.Run(Serve);
                return;
            }
            throw new InvalidOperationException("The web server could not listen on 127.0.0.1", last);
        }

        /// <summary>Stops listening; requests under way are answered first (waits up to two seconds).</summary>
        public void Stop()
        {
            var running = listener;
            if (running == null)
                return;
            listener = null;
            try
            {
                running.Stop();
                running.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            try
            {
                if (loop != null)
                    loop.Wait(TimeSpan.FromSeconds(2));
            }
            catch (AggregateException)
            {
            }
            SpinWait.SpinUntil(() => Volatile.Read(ref pending) == 0, TimeSpan.FromSeconds(2));
            loop = null;
            Port = 0;
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task Serve()
        {
            var running = listener;
            while (running != null && running.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await running.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                Interlocked.Increment(ref pending);
                _ = Task.Run(() =>
                {
                    try
                    {
                        Answer(context);
                    }
                    finally
                    {
                        Interlocked.Decrement(ref pending);
                    }
                });
            }
        }

        private void Answer(HttpListenerContext context)
        {
            WebResponse response;
            try
            {
                var request = Read(context.Request);
                var handler = Find(request.Path);
                response = handler == null
                    ? new WebResponse(404, "{\"error\":\"not_found\",\"ErrorVNext\":\"Nothing is served at /" + request.Path + "\"}")
                    : handler(request);
            }
            catch (Exception e)
            {
                response = new WebResponse(500, "{\"error\":\"server_error\",\"ErrorVNext\":" + Newtonsoft.Json.JsonConvert.ToString(e.Message) + "}");
            }

            try
            {
                var bytes = Encoding.UTF8.GetBytes(response.Json ?? string.Empty);
                context.Response.StatusCode = response.Status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.Headers["Cache-Control"] = "no-store";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private Func<WebRequest, WebResponse> Find(string path)
        {
            lock (sync)
            {
                Func<WebRequest, WebResponse> handler;
                if (routes.TryGetValue(path, out handler))
                    return handler;
                foreach (var route in prefixRoutes)
                {
                    if (path.StartsWith(route.Key, StringComparison.OrdinalIgnoreCase))
                        return route.Value;
                }
                return null;
            }
        }

        private static WebRequest Read(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                body = reader.ReadToEnd();
            var result = new WebRequest
            {
                Method = request.HttpMethod,
                Path = Trim(request.Url.AbsolutePath),
                ContentType = request.ContentType,
                Body = body
            };
            foreach (string name in request.Headers.AllKeys)
            {
                if (name != null)
                    result.Headers[name] = request.Headers[name];
            }
            return result;
        }

        private static string Trim(string path)
        {
            return (path ?? string.Empty).Trim().TrimStart('/');
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
