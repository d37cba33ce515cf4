/*
 * Shows a player's starting cash and, for the active local player only, their starting stock, as a
 * promise-returning command whose exceptions become a rejected promise. It resolves at once when
 * animations are skipped, after the cash update for other players, and after the portfolio
 * positions update for the local player. MessageAsString returns an empty string and adds no
 * history entry.
 */
using System;
using garvoVo.Logic.SXP.Model;
using Promises;

namespace Assets.Scripts.Commands {

	public class DisplayStartingValuesCommand : ICommand {
		
		public DisplayStartingValuesCommand(Guid playerId, int startingcash, StockType startingstock) {
			PlayerId = playerId;
			Startingcash = startingcash;
			Startingstock = startingstock;
		}
		
		private Guid PlayerId { get; set; }
		private int Startingcash { get; set; }
		private StockType Startingstock { get; set; }

		public Promise<Exception> Execute() {
			Deferred<Exception> def = new Deferred<Exception>();
			
			try {
				DoExecute(def);
			} catch (Exception exception) {
				def.Reject(exception);
			}
			
			return def.Promise();
		}

		private void DoExecute(Deferred<Exception> def) {
			if (MainGameScreenManager.Instance.SkipAnimations) {
				def.Resolve();
				return;
			}
			
			global::_GarvoVoLibs.Db.LogWarning("----- Start for: " + PlayerId);
			global::_GarvoVoLibs.Db.LogWarning("Cash: " + Startingcash);
			
			PlayerInfoController._.GetPlayerInfo(PlayerId).SetCash(Startingcash).Done(() => {
				// Only the active local player's portfolio is touched, and other players resolve
				// right after their cash is set.
				if (PlayerId == MainGameScreenManager._.ActiveLocalPlayer) {
					global::_GarvoVoLibs.Db.LogWarning("Stock: " + Startingstock);
					// The stock type is cast to int to select the portfolio entry.
					PortfolioController._.GetPortfolioStock((int) Startingstock).Setup(1, true);
					PortfolioController._.UpdatePositions().Done(() => {
						def.Resolve();
					});
				}
				else {
					def.Resolve();
				}
			});
		}

		public String MessageAsString() {
			return String.Empty;
		}

	}

}
