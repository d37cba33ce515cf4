/*
 * Plays a stock split on screen as a promise-returning command, where any exception thrown by
 * DoExecute becomes a rejected promise instead of escaping Execute. MessageAsString separately
 * spawns and registers a split history entry.
 */
using System;
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands {

	public class DisplaySplitCommand : ICommand {
		
		public DisplaySplitCommand(StockType stockType) {
			StockType = stockType;
		}
		
		private StockType StockType { get; set; }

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
			// When animations are skipped, the promise resolves at once and nothing is shown.
			if (MainGameScreenManager.Instance.SkipAnimations) {
				def.Resolve();
				return;
			}
			
			// Each step starts inside the previous step's Done callback, so the reset runs only
			// after the flash and split animation both finish.
			StockMarketInfoController._.FlashStock(StockType, 3).Done(() => {
				StockMarketInfoController._.SplitAnimation(StockType).Done(() => {
					StockMarketInfoController._.ResetStock(StockType, true);
					def.Resolve();
				});
				
			});
		}

		public String MessageAsString() {
			GameObject historyHud = TrashMan.spawn(HistoryManager._.HistoryObjectDict["SplitHistory"]);
			historyHud.GetComponent<SplitHistory>().Setup(StockType);
			HistoryManager._.AddElement(historyHud);

			return "a";
		}

	}

}
