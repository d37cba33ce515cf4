/*
 * Two commands that complete a pending interaction, one with an integer and one with a list of
 * integers. Each builds its signal when it is constructed. It adds the signal to the server queue
 * only when the game is networked and the player sits on this device. Each then resolves its
 * promise and shows the value locally through MessageManager with false as the last argument.
 */
using System;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.Messages.Signals;
using garvoVo.Logic.SXP.Model;
using Promises;

namespace Assets.Scripts.Commands {
    public class RequestCompleteIntegerCommand : ICommand {
        /// <summary>
        /// GameId is read from the current game when the command is constructed, because field
        /// initializers run before the constructor body.
        /// </summary>
        private RequestCompleteIntegerSignal signal = new RequestCompleteIntegerSignal { GameId = GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.CurrentGameGuid };
		private Guid PlayerId { get; set; }
		private int Interger { get; set; }

		public RequestCompleteIntegerCommand(Guid playerId, int interger) {
		    PlayerId = playerId;
		    Interger = interger;
		    // The value is kept twice: the property feeds the local display, and the signal
		    // carries the value to the server.
		    signal.Interger = interger;
		}

		public Promise<Exception> Execute() {
			var def = new Deferred<Exception>();
			try {
			    var gameData = GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData();
				if (!gameData.IsLocal && gameData.LocalPlayers.Contains(PlayerId)) {
					MessageManager.Instance.QueuedServerMessages.Add(signal);
				}
				def.Resolve();
			    MessageManager.Instance.DisplayRequestCompleteInteger(PlayerId, Interger, false);
            } catch (Exception e) {
				def.Reject(e);
			}
			return def.Promise();
		}

		public string MessageAsString() {
			return string.Empty;
		}
	}

    public class RequestCompleteIntegerListCommand : ICommand {
        private RequestCompleteIntegerListSignal signal = new RequestCompleteIntegerListSignal { GameId = GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.CurrentGameGuid };
		private Guid PlayerId { get; set; }
		private System.Collections.Generic.List<int> IntergerList { get; set; }

		public RequestCompleteIntegerListCommand(Guid playerId, System.Collections.Generic.List<int> intergerList) {
		    PlayerId = playerId;
		    IntergerList = intergerList;
		    // The property and the signal both refer to the list instance the caller passed, so
		    // later changes to that list appear in both.
		    signal.IntergerList = intergerList;
		}

		public Promise<Exception> Execute() {
			var def = new Deferred<Exception>();
			try {
			    var gameData = GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData();
				if (!gameData.IsLocal && gameData.LocalPlayers.Contains(PlayerId)) {
					MessageManager.Instance.QueuedServerMessages.Add(signal);
				}
				def.Resolve();
			    MessageManager.Instance.DisplayRequestCompleteIntegerList(PlayerId, IntergerList, false);
            } catch (Exception e) {
				def.Reject(e);
			}
			return def.Promise();
		}

		public string MessageAsString() {
			return string.Empty;
		}
	}
}
