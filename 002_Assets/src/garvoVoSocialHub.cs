using Assets._GarvoVoLibs.Net.SignalRHubs;
using BestHTTP.SignalR.Hubs;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.PrivacyPolicy;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using System;

/// <summary>
/// Client side of the social hub, shared by all games: profiles, friends, chat threads,
/// notifications, replays, online status and the privacy consent. Each method calls the server
/// method of the same name with its signal and returns a promise of the reply signal.
/// </summary>
public class garvoVoSocialHub : Hub
{
    public garvoVoSocialHub() : base("garvoVoSocialHub")
    {
    }

    public Promises.Promise<AccountInfoSignal> MyProfile(EmptySignal signal)
    {
        return garvoVoSignalRHubRunner.Execute<AccountInfoSignal, EmptySignal>(this, nameof(MyProfile), signal, Guid.NewGuid(), true, false);
    }

    public Promises.Promise<AccountInfoSignal> Profile(GuidSignal accountIdSignal)
    {
        return garvoVoSignalRHubRunner.Execute<AccountInfoSignal, GuidSignal>(this, nameof(Profile), accountIdSignal, Guid.NewGuid(), true, false);
    }

    public Promises.Promise<FriendsSignal> Friends(GuidSignal accountIdSignal)
    {
        return garvoVoSignalRHubRunner.Execute<FriendsSignal, GuidSignal>(this, nameof(Friends), accountIdSignal, Guid.NewGuid(), true, false);
    }

    /// <summary>Answers BoolSignal.Value false when the request was refused.</summary>
    public Promises.Promise<BoolSignal> PublishFriendRequest(FriendInfoSignal signal)
    {
        return garvoVoSignalRHubRunner.Execute<BoolSignal, FriendInfoSignal>(this, nameof(PublishFriendRequest), signal, Guid.NewGuid());
    }

    public Promises.Promise<EmptySignal> AnswerFriendRequest(AnswerFriendRequestSignal signal)
    {
        return garvoVoSignalRHubRunner.Execute<EmptySignal, AnswerFriendRequestSignal>(this, nameof(AnswerFriendRequest), signal, Guid.NewGuid());
    }

    public Promises.Promise<EmptySignal> RemoveFriend(GuidSignal friendIdSignal)
    {
        return garvoVoSignalRHubRunner.Execute<EmptySignal, GuidSignal>(this, nameof(RemoveFriend), friendIdSignal, Guid.NewGuid());
    }

    public Promises.Promise<ChatThreadInfosWithFriendsSignal> MyChatThreadInfosWithFriends(EmptySignal signal)
    {
        return garvoVoSignalRHubRunner.Execute<ChatThreadInfosWithFriendsSignal, EmptySignal>(this, nameof(MyChatThreadInfosWithFriends), signal, Guid.NewGuid());
    }

    /// <summary>The player's notifications thread; StringSignal.String is the game's prefix.</summary>
    public Promises.Promise<ChatThreadSignal> RequestNotificationsThreadForUser(StringSignal gamePrefixSignal)
    {
        return garvoVoSignalRHubRunner.Execute<ChatThreadSignal, StringSignal>(this, nameof(RequestNotificationsThreadForUser), gamePrefixSignal, Guid.NewGuid(), true, false);
    }

    public Promises.Promise<EmptySignal> RemovePersistedNotification(RemovePersistedNotificationSignal signal)
    {
        return garvoVoSignalRHubRunner.Execute<EmptySignal, RemovePersistedNotificationSignal>(this, nameof(RemovePersistedNotification), signal, Guid.NewGuid(), true, false);
    }

    public Promises.Promise<ConcreteReplaySignal> ConcreteReplay(GuidSignal gameIdSignal)
    {
        return garvoVoSignalRHubRunner.Execute<ConcreteReplaySignal, GuidSignal>(this, nameof(ConcreteReplay), gameIdSignal, Guid.NewGuid());
    }

    public Promises.Promise<EmptySignal> RemoveReplayFromAccount(RemoveReplayFromAccountSignal signal)
    {
        return garvoVoSignalRHubRunner.Execute<EmptySignal, RemoveReplayFromAccountSignal>(this, nameof(RemoveReplayFromAccount), signal, Guid.NewGuid());
    }

    /// <summary>Tells the server that the player is online in the game StringSignal.String (its prefix).</summary>
    public Promises.Promise<EmptySignal> ReportOnline(StringSignal gamePrefixSignal)
    {
        return garvoVoSignalRHubRunner.Execute<EmptySignal, StringSignal>(this, nameof(ReportOnline), gamePrefixSignal, Guid.NewGuid());
    }

    public Promises.Promise<EmptySignal> SignPrivacyPolicy(SignPrivacyPolicySignal signal)
    {
        return garvoVoSignalRHubRunner.Execute<EmptySignal, SignPrivacyPolicySignal>(this, nameof(SignPrivacyPolicy), signal, Guid.NewGuid(), true, false);
    }

    /// <summary>Resets the test account's data for the game StringSignal.String (its prefix); used by the client's tests.</summary>
    public Promises.Promise<EmptySignal> UnitTestInit(StringSignal gamePrefixSignal)
    {
        return garvoVoSignalRHubRunner.Execute<EmptySignal, StringSignal>(this, nameof(UnitTestInit), gamePrefixSignal, Guid.NewGuid());
    }
}
