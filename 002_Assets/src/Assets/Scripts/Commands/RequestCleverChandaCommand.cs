/*
 * Records a Clever Chanda choice and shows it on this client. The signal is built in advance and
 * is queued to the server only in a networked game when the player sits on this device. The
 * display is then called with false as its last argument.
 */
using System;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.Messages.Signals;
using garvoVo.Logic.SXP.Model;
using Promises;

namespace Assets.Scripts.Commands {
    public class RequestCleverChandaCommand : ICommand {
        /// <summary>
        /// The field initializer runs before the constructor body, so GameId is the current game's
        /// GUID at the moment the command is built.
        /// </summary>
        private RequestCleverChandaSignal signal = new RequestCleverChandaSignal { GameId = GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.CurrentGameGuid };
		private Guid PlayerId { get; set; }
		private StockType StockToUpgrade { get; set; }
		private StockType StockToDiscard { get; set; }
		private bool DiscardFromSplit { get; set; }

		public RequestCleverChandaCommand(Guid playerId, StockType stockToUpgrade, StockType stockToDiscard, bool discardFromSplit) {
		    PlayerId = playerId;
		    StockToUpgrade = stockToUpgrade;
			signal.StockToUpgrade = stockToUpgrade;
		    StockToDiscard = stockToDiscard;
			signal.StockToDiscard = stockToDiscard;
		    DiscardFromSplit = discardFromSplit;
			signal.DiscardFromSplit = discardFromSplit;
		}

		public Promise<Exception> Execute() {
			var def = new Deferred<Exception>();
			try {
			    var gameData = GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData();
				// In a local game nothing is sent, and a request for a player who is not on this
				// device is never sent from this client.
				if (!gameData.IsLocal && gameData.LocalPlayers.Contains(PlayerId)) {
					MessageManager.Instance.QueuedServerMessages.Add(signal);
				}
				def.Resolve();
			    MessageManager.Instance.DisplayRequestCleverChanda(PlayerId, StockToUpgrade, StockToDiscard, DiscardFromSplit, false);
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
