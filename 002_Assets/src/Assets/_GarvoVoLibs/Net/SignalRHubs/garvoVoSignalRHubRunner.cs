using System;
using _GarvoVoLibs;
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Messages;
using Newtonsoft.Json.Linq;
using Promises;

namespace Assets._GarvoVoLibs.Net.SignalRHubs
{
    /// <summary>
    /// Carries one hub method call to the server and turns its answer into the reply signal. The
    /// call goes through Hub.Call with two arguments: the signal as JSON text (written with the
    /// client's JsonHelper settings, so members typed by an interface or an abstract class carry
    /// "$type") and the call's id ("D" format, a fresh one per call, so the server never takes two
    /// calls for one). The server's return value (JSON text, a JToken or the reply object) is read
    /// into TReply with the same settings. A call that fails, or gets no answer within
    /// CallTimeoutSeconds, is rejected with a fresh TReply whose Error (where the reply has one)
    /// holds the reason. failSafe: a failed answer is asked again (with the same call id) up to
    /// FailSafeRetries times, RetryDelaySeconds apart (a hub without transport fails at once).
    /// showBlocker: the loading block is shown while the call is under way.
    /// </summary>
    public static class garvoVoSignalRHubRunner
    {
        /// <summary>Seconds a call may take before it fails (0: no limit). Counted on the PlayerLoop.</summary>
        public static float CallTimeoutSeconds { get; set; } = 60f;

        public static int FailSafeRetries { get; set; } = 2;

        public static float RetryDelaySeconds { get; set; } = 2f;

        public static Promise<TReply> Execute<TReply, TSignal>(Hub hub, string method, TSignal signal, Guid callId, bool failSafe = false, bool showBlocker = false)
        {
            var def = new Deferred<TReply>();
            bool settled = false;
            string json = JsonHelper.Serialize(signal);
            string id = callId.ToString("D");

            if (showBlocker && LoadingBlockerManager.Instance != null)
                LoadingBlockerManager.Instance.ShowBlock(I2.Loc.ScriptLocalization.Get("Loading"));

            Action<bool, TReply> settle = (success, reply) =>
            {
                if (settled)
                    return;
                settled = true;
                if (showBlocker && LoadingBlockerManager.Instance != null)
                    LoadingBlockerManager.Instance.HideBlock();
                if (success)
                    def.Resolve(reply);
                else
                    def.Reject(reply);
            };

            Action<string> fail = error =>
            {
                Db.LogError("Hub call " + hub.Name + "." + method + " failed: " + error);
                settle(false, FailureReply<TReply>(error));
            };

            int attemptsLeft = failSafe ? FailSafeRetries : 0;
            Action send = null;
            send = () =>
            {
                if (hub.Transport == null)
                {
                    fail("no hub transport is set");
                    return;
                }
                Db.LogSignalToServer(hub.Name + "." + method + " " + id + ": " + json);
                hub.Call(method, (h, result) =>
                {
                    if (settled)
                        return;
                    if (result != null && result.IsSuccess)
                    {
                        TReply reply;
                        try
                        {
                            Db.LogSignalFromServer(hub.Name + "." + method + " " + id + ": " + Describe(result.ReturnValue));
                            reply = ReadReply<TReply>(result.ReturnValue);
                        }
                        catch (Exception e)
                        {
                            fail("the answer could not be read: " + e.Message);
                            return;
                        }
                        settle(true, reply);
                        return;
                    }

                    string error = result == null ? "no answer" : result.Error;
                    if (attemptsLeft > 0)
                    {
                        attemptsLeft--;
                        Db.LogWarning("Hub call " + hub.Name + "." + method + " failed (" + error + "), asked again");
                        Run.After(RetryDelaySeconds, () =>
                        {
                            if (!settled)
                                send();
                        });
                        return;
                    }
                    fail(error);
                }, json, id);
            };

            send();

            if (!settled && CallTimeoutSeconds > 0)
            {
                Run.After(CallTimeoutSeconds, () =>
                {
                    if (!settled)
                        fail("no answer within " + CallTimeoutSeconds + " s");
                });
            }

            return def.Promise();
        }

        /// <summary>
        /// The server's return value as TReply. A call that returns nothing answers an empty reply
        /// (the call went through without content).
        /// </summary>
        private static TReply ReadReply<TReply>(object value)
        {
            switch (value)
            {
                case null:
                    return NewReply<TReply>();
                case TReply reply:
                    return reply;
                case string json:
                    return string.IsNullOrEmpty(json) ? NewReply<TReply>() : JsonHelper.Deserialize<TReply>(json);
                case JToken token:
                    return token.Type == JTokenType.Null ? NewReply<TReply>() : (TReply)JsonHelper.Deserialize(token, typeof(TReply));
                default:
                    return JsonHelper.Deserialize<TReply>(JsonHelper.Serialize(value));
            }
        }

        /// <summary>
        /// The reply a failed call is rejected with: an empty one, its Error (a string property of
        /// that name, where the reply has one) set to the reason, so that failure callbacks can read it.
        /// </summary>
        private static TReply FailureReply<TReply>(string error)
        {
            var reply = NewReply<TReply>();
            if (reply != null)
            {
                var property = typeof(TReply).GetProperty("Error", typeof(string));
                if (property != null && property.CanWrite)
                    property.SetValue(reply, error);
            }
            return reply;
        }

        private static TReply NewReply<TReply>()
        {
            var type = typeof(TReply);
            if (type.IsAbstract || type.IsInterface || (type.IsClass && type.GetConstructor(Type.EmptyTypes) == null))
                return default(TReply);
            return (TReply)Activator.CreateInstance(type);
        }

        private static string Describe(object value)
        {
            if (value == null)
                return "null";
            var text = value as string;
            return text ?? (value is JToken ? value.ToString() : JsonHelper.Serialize(value));
        }
    }
}
