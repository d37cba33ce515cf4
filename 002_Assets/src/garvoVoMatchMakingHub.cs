/*
 * SignalR hub proxy for matchmaking. Both calls send a game-prefix string signal through
 * garvoVoSignalRHubRunner with a new Guid and differ only in the flags they pass.
 */
using Assets._GarvoVoLibs.Net.SignalRHubs;
using BestHTTP.SignalR.Hubs;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using System;

public class garvoVoMatchMakingHub : Hub
{
    public garvoVoMatchMakingHub() : base("garvoVoMatchMakingHub")
    {
    }

    public Promises.Promise<MatchMakingRequestInfoSignal> MatchMakingRequestInfo(StringSignal gamePrefixSignal)
    {
        return garvoVoSignalRHubRunner.Execute<MatchMakingRequestInfoSignal, StringSignal>(this, nameof(MatchMakingRequestInfo), gamePrefixSignal, Guid.NewGuid(), false, false);
    }

    public Promises.Promise<IntegerSignal> MyRunningGamesCount(StringSignal gamePrefixSignal)
    {
        // Unlike MatchMakingRequestInfo, passes true for the first runner flag and false for the
        // second; what the flags do is defined in garvoVoSignalRHubRunner.
        return garvoVoSignalRHubRunner.Execute<IntegerSignal, StringSignal>(this, nameof(MyRunningGamesCount), gamePrefixSignal, Guid.NewGuid(), true, false);
    }
}
