/*
 * Client request commands that each build a signal at construction and then, in Execute, decide
 * whether to queue it for the server before triggering the matching display call on
 * MessageManager. RequestCrazyCramer and RequestMayKnowMartha only add their signal to
 * MessageManager.QueuedServerMessages, and only for a networked game and a player controlled on
 * this client. RequestEndTurn drains that queue into an EndTurnSignal and sends it through
 * GameHub, so queued requests reach the server together with the end of turn. Every Execute turns
 * an exception into a rejected promise.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using garvoVo.Logic.SXP.Model;
using System.Linq;
using garvoVo.Logic.SXP.Controller;
using Assets.Scripts.AIBehaveRuntime;
using Assets.Scripts.Utils;
using Assets.Scripts.Commands;
using garvoVo.Logic.SXP.Messages.Signals;
using Promises;

namespace Assets.Scripts.Commands
{
    #region ClientRequests

    public class RequestCrazyCramerCommand : ICommand
    {
        /// <summary>
        /// The initializer reads CurrentGameGuid when the command is constructed, so the command
        /// must be created while the intended game is current.
        /// </summary>
        private garvoVo.Logic.SXP.Messages.Signals.RequestCrazyCramerSignal signal = new garvoVo.Logic.SXP.Messages.Signals.RequestCrazyCramerSignal() { GameId = GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid };

        public RequestCrazyCramerCommand(Guid playerId, StockType stockToMove, bool moveUp)
        {
            PlayerId = playerId;
            StockToMove = stockToMove;
            signal.StockToMove = stockToMove;
            MoveUp = moveUp;
            signal.MoveUp = moveUp;
        }

        private System.Guid PlayerId { get; set; }
        private garvoVo.Logic.SXP.Model.StockType StockToMove { get; set; }
        private bool MoveUp { get; set; }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                var gameData = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();

                // A request in a local game, or one for a player not controlled on this client, is
                // only displayed and never queued.
                if (!gameData.IsLocal && gameData.LocalPlayers.Contains(PlayerId))
                    MessageManager.Instance.QueuedServerMessages.Add(signal);

                // The promise is resolved before the display call, so it does not wait on the
                // display.
                promise.Resolve();

                MessageManager.Instance.DisplayRequestCrazyCramer(PlayerId, StockToMove, MoveUp);
            }
            catch (Exception exc)
            {
                promise.Reject(exc);
            }

            return promise.Promise();
        }

        /// <summary>
        /// Returns an empty string, the same as the other commands here.
        /// </summary>
        public string MessageAsString()
        {
            return string.Empty;
        }
    }

    public class RequestEndTurnCommand : ICommand
    {
        private garvoVo.BaseLogic.garvoVoMessaging.Signals.EndTurnSignal signal = new garvoVo.BaseLogic.garvoVoMessaging.Signals.EndTurnSignal() { GameId = GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid };

        public RequestEndTurnCommand(Guid playerId)
        {
            PlayerId = playerId;
        }

        private System.Guid PlayerId { get; set; }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                if (!GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData().IsLocal)
                {
                    // The signal is rebuilt here, so GameId is read when the command runs rather
                    // than when it was constructed.
                    this.signal = new garvoVo.BaseLogic.garvoVoMessaging.Signals.EndTurnSignal() { GameId = GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid };
                    // The queued requests are copied into a new list before the queue is cleared,
                    // so the signal keeps them after Clear.
                    this.signal.Signals = new List<garvoVo.BaseLogic.garvoVoMessaging.Signals.IddNetSignal>(MessageManager.Instance.QueuedServerMessages);
                    MessageManager.Instance.QueuedServerMessages.Clear();
                    // In a networked game the promise settles only when the hub call completes. A
                    // failure rejects it without an exception.
                    MessageManager.GameHub.RequestEndTurn(this.signal).Done(() => def.Resolve()).Fail(() => def.Reject());
                }
                else
                {
                    // A local game has no server, so the promise resolves at once.
                    def.Resolve();
                }

                // The display call runs straight after the send starts, whether the hub call later
                // succeeds or fails.
                MessageManager.Instance.DisplayRequestEndTurn(PlayerId);
            }
            catch (Exception exc)
            {
                def.Reject(exc);
            }

            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }

    public class RequestMayKnowMarthaCommand : ICommand
    {
        private garvoVo.Logic.SXP.Messages.Signals.RequestMayKnowMarthaSignal signal = new garvoVo.Logic.SXP.Messages.Signals.RequestMayKnowMarthaSignal() { GameId = GameHolderBase<Game, Player, Statistics>.Instance.CurrentGameGuid };

        public RequestMayKnowMarthaCommand(Guid playerId, Guid targetPlayer, int targetIndex)
        {
            PlayerId = playerId;
            TargetPlayer = targetPlayer;
            // Each value is stored both on the command, for the display call, and on the signal,
            // for the server.
            signal.TargetPlayer = targetPlayer;

            TargetIndex = targetIndex;
            signal.TargetIndex = targetIndex;
        }

        private System.Guid PlayerId { get; set; }
        private System.Guid TargetPlayer { get; set; }
        private int TargetIndex { get; set; }

        public Promise<Exception> Execute()
        {
            var promise = new Deferred<Exception>();

            try
            {
                var gameData = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();

                if (!gameData.IsLocal && gameData.LocalPlayers.Contains(PlayerId))
                    MessageManager.Instance.QueuedServerMessages.Add(signal);

                promise.Resolve();

                MessageManager.Instance.DisplayRequestMayKnowMartha(PlayerId, TargetPlayer, TargetIndex);
            }
            catch (Exception exc)
            {
                promise.Reject(exc);
            }

            return promise.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }

    #endregion
}
