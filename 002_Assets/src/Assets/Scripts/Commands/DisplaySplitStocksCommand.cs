/*
 * Shows one player's side of a stock split as a promise-returning command, where any exception
 * thrown by DoExecute becomes a rejected promise. DoExecute chains a cash update, the portfolio
 * split, a stock refresh and a switch back to the active player, resolving only at the end. With
 * animations skipped, it resolves immediately. MessageAsString adds a history entry that carries
 * all five stored values.
 */
using System;
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands {

	public class DisplaySplitStocksCommand : ICommand {
		
		public DisplaySplitStocksCommand(Guid playerId, StockType stockType, int upgradedregulars, int dividendsplit, int totalincome) {
			PlayerId = playerId;
			StockType = stockType;
			Upgradedregulars = upgradedregulars;
			Dividendsplit = dividendsplit;
			Totalincome = totalincome;
		}
		
		private Guid PlayerId { get; set; }
		private StockType StockType { get; set; }
		private int Upgradedregulars { get; set; }
		private int Dividendsplit { get; set; }
		private int Totalincome { get; set; }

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
			
			// Cash is set to the total income. Dividendsplit is read only by the history entry.
			PlayerInfoController._.GetPlayerInfo(PlayerId).SetCash(Totalincome).Done(() => {
				PortfolioController._.AddAllToSplit(PlayerId, StockType, Upgradedregulars).Done(() => {
					PlayerInfoController._.UpdateStocks(PlayerId);
					// After this player's split is shown, the portfolio returns to the active
					// player, and the promise waits for that switch.
					PortfolioController._.SwitchToPlayer(MainGameScreenManager._.ActivePlayer).Done(() => {
						def.Resolve();
					});
				});
			});
		}

		public String MessageAsString() {
			GameObject historyHud = TrashMan.spawn(HistoryManager._.HistoryObjectDict["SplitStocksHistory"]);
			historyHud.GetComponent<SplitStocksHistory>().Setup(PlayerId, StockType, Upgradedregulars, Dividendsplit, Totalincome);
			HistoryManager._.AddElement(historyHud);
			return "a";
		}

	}

}
