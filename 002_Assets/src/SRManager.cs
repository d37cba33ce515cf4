using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using _GarvoVoLibs;
using _GarvoVoSharedScripts.Helpers;
using Assets.__garvoVoVNext.Identity.IdentityManager;
using Assets._GarvoVoLibs.Net;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using BestHTTP.SignalR;
using BestHTTP.SignalR.Hubs;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.Base.garvoVoMessaging;
using Newtonsoft.Json.Linq;
using Promises;
using UnityEngine;

/// <summary>
/// The connection to the game server. The game's message manager names its hub, its prefix and
/// the assembly of its messages (SetConnection); Connect then opens BestHTTP's connection of its
/// hubs (the game's hub, social, matchmaking, achievements, in-app purchases) on the connection's
/// address with the player's access token, gives its transport to every hub (and as
/// Hub.DefaultTransport), proves it with a first call (ReportOnline of the prefix), and once that
/// went through assigns the static hubs of Net, reports the player online every 30 seconds and
/// counts as online. A message the server pushes on any hub as "StreamMessage" (JSON text or
/// object with MessageType, the full name of its type) is read as that type, found in the game's
/// message assembly, in the base library or in the client, and handed to LPManager.HandleMessage.
/// When the connection gets no transport, Connect fails: there is no server. Logout unplugs the transport
/// (calls then fail at once) and stops counting as online.
/// </summary>
public class SRManager : zfMonoBehaviourSingleton<SRManager>
{
    /// <summary>The method name under which the server pushes stream messages on a hub.</summary>
    public const string StreamMessageMethod = "StreamMessage";

    [Tooltip("Address of the hub connection; empty: ParameterHolder.GameHub, or else ParameterHolder.BaseUrl + \"signalr\".")]
    public string ConnectionUrl;

    public bool IsOnline { get; private set; }

    /// <summary>The id of the current connection (Guid.Empty while offline).</summary>
    public Guid SessionID { get; private set; }

    public string GamePrefix { get; private set; }

    /// <summary>The transport in use (null while offline).</summary>
    public IHubTransport Transport { get; private set; }

    public Hub GameHub { get; private set; }

    private IGameHubBase gameHubBase;
    private Assembly messagesAssembly;
    private garvoVoSocialHub social;
    private garvoVoMatchMakingHub matchMaking;
    private garvoVoAchievementsHub achievements;
    private garvoVoIAPHub iap;
    private Deferred<string> connecting;
    private Run reportOnline;

    /// <summary>The address Connect opens the connection on.</summary>
    public string Url
    {
        get
        {
            if (!string.IsNullOrEmpty(ConnectionUrl))
                return ConnectionUrl;
            var parameters = zfMonoBehaviourSingleton<ParameterHolder>.Instance;
            if (parameters == null)
                return string.Empty;
            if (!string.IsNullOrEmpty(parameters.GameHub))
                return parameters.GameHub;
            var baseUrl = parameters.BaseUrl;
            if (string.IsNullOrEmpty(baseUrl))
                return string.Empty;
            return (baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/") + "signalr";
        }
    }

    /// <summary>
    /// The game's part of the connection: the assembly of its stream messages, its prefix and its
    /// hub. When already online, the hub joins the connection at once.
    /// </summary>
    public void SetConnection<THub>(Assembly gameMessagesAssembly, string gamePrefix, THub gameHub) where THub : Hub, IGameHubBase
    {
        messagesAssembly = gameMessagesAssembly;
        GamePrefix = gamePrefix;
        GameHub = gameHub;
        gameHubBase = gameHub;
        if (gameHub == null)
            return;
        gameHub.On(StreamMessageMethod, (hub, args) => ReceiveStreamMessages(args));
        if (IsOnline)
        {
            gameHub.Transport = Transport;
            Net.GameBase = gameHubBase;
        }
    }

    /// <summary>
    /// Connects, or answers the connection under way; resolves with the session id, rejects with
    /// the reason.
    /// </summary>
    public Promise<string> Connect()
    {
        if (IsOnline)
        {
            var done = new Deferred<string>();
            done.Resolve(SessionID.ToString());
            return done.Promise();
        }
        if (connecting != null)
            return connecting.Promise();

        var def = new Deferred<string>();
        connecting = def;
        def.Always(() => connecting = null);

        if (string.IsNullOrEmpty(GamePrefix))
        {
            var parameters = zfMonoBehaviourSingleton<ParameterHolder>.Instance;
            GamePrefix = parameters != null ? parameters.Prefix : null;
        }
        CreateHubs();

        var identity = zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance;
        var sessionId = Guid.NewGuid();
        IHubTransport transport;
        try
        {
            var connection = new Connection(new Uri(Url), OwnHubs().ToArray())
            {
                AccessToken = identity != null && identity.CurrentTokenInfo != null ? identity.CurrentTokenInfo.AccessToken : null
            };
            connection.Open();
            transport = connection.Transport;
        }
        catch (Exception e)
        {
            Db.LogException("SRManager: the connection could not be opened", e);
            transport = null;
        }
        if (transport == null)
        {
            def.Reject("No connection to the server");
            return def.Promise();
        }

        Plug(transport);
        social.ReportOnline(new StringSignal(GamePrefix)).Done(reply =>
        {
            if (Transport != transport)
            {
                def.Reject("Logged out while connecting");
                return;
            }
            SessionID = sessionId;
            IsOnline = true;
            Net.Social = social;
            Net.MatchMaking = matchMaking;
            Net.Achievements = achievements;
            Net.IAP = iap;
            Net.GameBase = gameHubBase;
            if (reportOnline != null)
                reportOnline.Abort();
            reportOnline = NetHelpers.CreateReportOnlineTask(GamePrefix);
            Db.Log("SRManager: connected to " + Url + ", session " + SessionID);
            def.Resolve(SessionID.ToString());
        }).Fail(reply =>
        {
            if (Transport == transport)
                Unplug();
            def.Reject("Connection to the server failed");
        });
        return def.Promise();
    }

    /// <summary>Unplugs the transport; the hubs stay, their calls fail until the next Connect.</summary>
    public void Logout()
    {
        IsOnline = false;
        SessionID = Guid.Empty;
        if (reportOnline != null)
        {
            reportOnline.Abort();
            reportOnline = null;
        }
        Unplug();
    }

    private void CreateHubs()
    {
        if (social != null)
            return;
        social = new garvoVoSocialHub();
        matchMaking = new garvoVoMatchMakingHub();
        achievements = new garvoVoAchievementsHub();
        iap = new garvoVoIAPHub();
        foreach (var hub in OwnHubs())
            hub.On(StreamMessageMethod, (h, args) => ReceiveStreamMessages(args));
    }

    private IEnumerable<Hub> OwnHubs()
    {
        if (GameHub != null)
            yield return GameHub;
        if (social == null)
            yield break;
        yield return social;
        yield return matchMaking;
        yield return achievements;
        yield return iap;
    }

    private void Plug(IHubTransport transport)
    {
        Transport = transport;
        Hub.DefaultTransport = transport;
        foreach (var hub in OwnHubs())
            hub.Transport = transport;
    }

    private void Unplug()
    {
        if (Transport != null && Hub.DefaultTransport == Transport)
            Hub.DefaultTransport = null;
        foreach (var hub in OwnHubs())
            hub.Transport = null;
        Transport = null;
    }

    private void ReceiveStreamMessages(object[] args)
    {
        if (args == null)
            return;
        foreach (var arg in args)
        {
            garvoVoMessageBase message;
            try
            {
                message = ReadStreamMessage(arg);
            }
            catch (Exception e)
            {
                Db.LogException("SRManager: stream message not read", e);
                continue;
            }
            if (message == null)
                continue;
            Db.LogSignalFromServer("Stream: " + message.MessageType);
            var lp = zfMonoBehaviourSingleton<LPManager>.Instance;
            if (lp == null)
            {
                Db.LogError("SRManager: no LPManager for stream message " + message.MessageType);
                continue;
            }
            lp.HandleMessage(message);
        }
    }

    private garvoVoMessageBase ReadStreamMessage(object value)
    {
        var ready = value as garvoVoMessageBase;
        if (ready != null)
            return ready;
        JObject json;
        if (value is string)
            json = JObject.Parse((string)value);
        else if (value is JObject)
            json = (JObject)value;
        else
            json = JObject.Parse(JsonHelper.Serialize(value));

        var typeName = (string)json["MessageType"];
        var type = MessageType(typeName);
        if (type == null)
        {
            Db.LogError("SRManager: unknown stream message type " + typeName);
            return null;
        }
        return (garvoVoMessageBase)JsonHelper.Deserialize(json, type);
    }

    private Type MessageType(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
            return null;
        foreach (var assembly in new[] { messagesAssembly, typeof(garvoVoMessageBase).Assembly, typeof(SRManager).Assembly })
        {
            if (assembly == null)
                continue;
            var type = assembly.GetType(typeName);
            if (type != null && typeof(garvoVoMessageBase).IsAssignableFrom(type) && !type.IsAbstract)
                return type;
        }
        return null;
    }
}
