// Stand-in for BestHTTP's HTTPRequest/HTTPResponse: Send() makes a real request with System.Net.Http in the
// background (GET, or the MethodType given, with RawData or the added form fields as body and the set headers);
// the finished callback runs on the PlayerLoop (in the first Tick after the answer arrived), as BestHTTP
// calls back on Unity's main thread. Without ticks the callback does not run.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPMethods
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }

    public enum HTTPRequestStates
    {
        Initial,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public sealed class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();

        sealed class Dispatcher : PlayerLoop.ISystem
        {
            public void Update()
            {
                while (finished.TryDequeue(out var callback)) callback();
            }

            public void Reset()
            {
                while (finished.TryDequeue(out _)) { }
            }
        }

        static HTTPRequest() { PlayerLoop.AddSystem(new Dispatcher()); }

        readonly OnRequestFinishedDelegate callback;

        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            this.callback = callback;
        }

        public Uri Uri { get; }

        public HTTPMethods MethodType { get; set; }

        /// <summary>The body as is (its type from the Content-Type header); takes precedence over the form fields.</summary>
        public byte[] RawData { get; set; }

        /// <summary>Sets a request header (Content-Type goes to the body), replacing an earlier value.</summary>
        public void SetHeader(string name, string value) { headers[name] = value; }

        /// <summary>Adds a field of an application/x-www-form-urlencoded body.</summary>
        public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? "")); }

        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        /// <summary>Time allowed for the whole request (default 60 s).</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            Task.Run(Fetch);
            return this;
        }

        async Task Fetch()
        {
            using (var cancel = new CancellationTokenSource(Timeout))
            {
                try
                {
                    using (var message = BuildMessage())
                    using (var answer = await client.SendAsync(message, cancel.Token))
                    {
                        var data = await answer.Content.ReadAsByteArrayAsync(cancel.Token);
                        Response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, data);
                        State = HTTPRequestStates.Finished;
                    }
                }
                catch (OperationCanceledException e) when (cancel.IsCancellationRequested)
                {
                    Exception = e;
                    // Every expiry is reported as TimedOut, a slow connect included; BestHTTP
                    // reports a connect that outlasts its ConnectTimeout as ConnectionTimedOut
                    // instead.
                    State = HTTPRequestStates.TimedOut;
                }
                catch (Exception e)
                {
                    Exception = e;
                    State = HTTPRequestStates.Error;
                }
            }
            finished.Enqueue(() =>
            {
                try { callback?.Invoke(this, Response); }
                catch (Exception e) { Debug.LogException(e); }
            });
        }

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
            HttpContent content = null;
            if (RawData != null)
                content = new ByteArrayContent(RawData);
            else if (fields.Count > 0)
                content = new FormUrlEncodedContent(fields);
            foreach (var header in headers)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (content == null) content = new ByteArrayContent(new byte[0]);
                    content.Headers.Remove("Content-Type");
                    content.Headers.TryAddWithoutValidation("Content-Type", header.Value);
                }
                else if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && content != null)
                {
                    content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            message.Content = content;
            return message;
        }
    }

    public sealed class HTTPResponse
    {
        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }

        public int StatusCode { get; }
        public string Message { get; }
        public byte[] Data { get; }
        /// <summary>
        /// A 304 counts as failure here; BestHTTP's IsSuccess also accepts 304 Not Modified.
        /// </summary>
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);
    }
}
