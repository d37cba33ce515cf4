/*
 * Wraps a set of game command calls as promise-returning methods on a game hub whose base class is
 * typed with the game reply, game-list reply and additional-data types. Each method passes `this`,
 * a hub method name, the caller's signal and a new Guid to `garvoVoSignalRHubRunner.Execute`, and
 * returns a promise typed to `GameCommandReplySignal`. The methods share no state, so they can be
 * called in any order.
 */
using Assets._GarvoVoLibs.Net.SignalRHubs;
using System;
using garvoVo.Logic.SXP.Model;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using Promises;
using garvoVo.Logic.SXP.Messages.Signals;

namespace Assets.Scripts.SXPHubs
{
    public class garvoVoGameSXPHub : GameHubBase<GameReplySignal<Game>, MyGamesReplySignal<Game>, SXPAdditionalData>
    {
        /// <summary>
        /// Passes the string "garvoVoGameSXPHub", the same as the class name, to the base
        /// constructor.
        /// </summary>
        public garvoVoGameSXPHub() : base("garvoVoGameSXPHub") { }

        public Promise<GameCommandReplySignal> RequestCleverChanda(RequestCleverChandaSignal signal)
        {
            // A new Guid is made on every call, so two calls with the same signal still go out
            // with different Guids.
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, RequestCleverChandaSignal>(this, "RequestCleverChanda", signal, Guid.NewGuid());
        }

        public Promise<GameCommandReplySignal> RequestCompleteInteger(RequestCompleteIntegerSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, RequestCompleteIntegerSignal>(this, "RequestCompleteInteger", signal, Guid.NewGuid());
        }

        public Promise<GameCommandReplySignal> RequestCompleteIntegerList(RequestCompleteIntegerListSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, RequestCompleteIntegerListSignal>(this, "RequestCompleteIntegerList", signal, Guid.NewGuid());
        }

        public Promise<GameCommandReplySignal> RequestCrazyCramer(RequestCrazyCramerSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, RequestCrazyCramerSignal>(this, "RequestCrazyCramer", signal, Guid.NewGuid());
        }

        /// <summary>
        /// This is the only method whose hub method name differs from its own: it sends "EndTurn",
        /// not "RequestEndTurn".
        /// </summary>
        public Promise<GameCommandReplySignal> RequestEndTurn(EndTurnSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, EndTurnSignal>(this, "EndTurn", signal, Guid.NewGuid());
        }

        public Promise<GameCommandReplySignal> RequestMayKnowMartha(RequestMayKnowMarthaSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, RequestMayKnowMarthaSignal>(this, "RequestMayKnowMartha", signal, Guid.NewGuid());
        }
    }
}
