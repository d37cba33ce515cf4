/*
 * SignalR hub proxy whose single call sends an empty signal through garvoVoSignalRHubRunner,
 * tagged with a fresh Guid and both flags false, and resolves with achievements info.
 */
using Assets._GarvoVoLibs.Net.SignalRHubs;
using BestHTTP.SignalR.Hubs;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using System;

public class garvoVoAchievementsHub : Hub {
    public garvoVoAchievementsHub() : base("garvoVoAchievementsHub") {
    }

    public Promises.Promise<AchievementsInfoSignal> MyAchievementsForGame(EmptySignal signal) {
        return garvoVoSignalRHubRunner.Execute<AchievementsInfoSignal, EmptySignal>(this, nameof(MyAchievementsForGame), signal, Guid.NewGuid(), false, false);
    }
}
