/*
 * SignalR hub proxy for in-app purchases. Each method forwards its signal, under its method name,
 * through garvoVoSignalRHubRunner with a new Guid per call and two boolean flags. Buying, listing
 * owned purchases and the normal restore pass true for both flags. Listing available purchases,
 * the version query and the restore without fail-safe pass false for both.
 */
using Assets._GarvoVoLibs.Net.SignalRHubs;
using BestHTTP.SignalR.Hubs;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.IAP;
using System;

public class garvoVoIAPHub : Hub {
    public garvoVoIAPHub() : base("garvoVoIAPHub") {
    }

    public Promises.Promise<IsSuccessSignal> ExecuteIAP(ExecuteIAPSignal signal) {
        return garvoVoSignalRHubRunner.Execute<IsSuccessSignal, ExecuteIAPSignal>(this, nameof(ExecuteIAP), signal, Guid.NewGuid(), true, true);
    }

    public Promises.Promise<IAPsSignal> MyIAPs(StringSignal signal) {
        return garvoVoSignalRHubRunner.Execute<IAPsSignal, StringSignal>(this, nameof(MyIAPs), signal, Guid.NewGuid(), true, true);
    }

    public Promises.Promise<IAPsSignal> AvailableIAPs(StringSignal signal) {
        return garvoVoSignalRHubRunner.Execute<IAPsSignal, StringSignal>(this, nameof(AvailableIAPs), signal, Guid.NewGuid(), false, false);
    }

    public Promises.Promise<EmptySignal> RestoreIAPs(RestoreIAPsSignal signal) {
        return garvoVoSignalRHubRunner.Execute<EmptySignal, RestoreIAPsSignal>(this, nameof(RestoreIAPs), signal, Guid.NewGuid(), true, true);
    }

    public Promises.Promise<EmptySignal> RestoreIAPsWithoutFailSafe(RestoreIAPsSignal signal) {
        // Invokes the same server method as RestoreIAPs, through nameof(RestoreIAPs), and differs
        // only by passing false for both flags.
        return garvoVoSignalRHubRunner.Execute<EmptySignal, RestoreIAPsSignal>(this, nameof(RestoreIAPs), signal, Guid.NewGuid(), false, false);
    }

    public Promises.Promise<IntegerSignal> IAPVersion(StringSignal signal) {
        return garvoVoSignalRHubRunner.Execute<IntegerSignal, StringSignal>(this, nameof(IAPVersion), signal, Guid.NewGuid(), false, false);
    }
}
