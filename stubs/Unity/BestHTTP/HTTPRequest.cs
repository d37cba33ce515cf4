// Stand-in for BestHTTP's HTTPRequest/HTTPResponse: Send() makes a real GET request with System.Net.Http in the
// background; the finished callback runs on the PlayerLoop (in the first Tick after the answer arrived), as BestHTTP
// calls back on Unity's main thread. Without ticks the callback does not run.
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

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

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            this.callback = callback;
        }

        public Uri Uri { get; }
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
                    using (var answer = await client.GetAsync(Uri, cancel.Token))
                    {
                        var data = await answer.Content.ReadAsByteArrayAsync(cancel.Token);
                        Response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, data);
                        State = HTTPRequestStates.Finished;
                    }
                }
                catch (OperationCanceledException e) when (cancel.IsCancellationRequested)
                {
                    Exception = e;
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
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);
    }
}
