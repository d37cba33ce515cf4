/*
 * Plays the animation for a stock moving up or down by Amount and records the move in the history
 * list. Execute turns exceptions thrown during the synchronous setup into a rejected promise.
 * DoExecute resolves at once when SkipAnimations is set. Otherwise it resolves only after the
 * stock movement has finished, and also the action-card animation when the move comes from another
 * player's action.
 */
using System;
using Promises;
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Model;

namespace Assets.Scripts.Commands
{
    public class DisplayStockMovedCommand : ICommand
    {
        public DisplayStockMovedCommand(StockType stockType, int amount, bool moveup)
        {
            StockType = stockType;
            Amount = amount;
            Moveup = moveup;
        }

        StockType StockType { get; set; }

        int Amount { get; set; }
        bool Moveup { get; set; }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try {
                this.DoExecute(def);
            } catch (Exception ex) {
                def.Reject (ex);
            }
            return def.Promise();
        }

        void DoExecute(Deferred<Exception> def)
        {
            // With animations skipped, the market display is not touched at all, not even by
            // Darken.
            if (MainGameScreenManager.Instance.SkipAnimations)
		    {
		        def.Resolve();
		        return;
		    }
			StockMarketInfoController._.Darken(false);
			// When another player is acting in the action phase, this waits 0.5 seconds, shows
			// that player's action card, then moves the stock with the last flag forced to true.
			// Otherwise the stock moves straight away with IsActionPhase as that flag.
			if (ActionCardController._.IsActionPhase && ActionCardController._.ActionPlayer != MainGameScreenManager._.ActiveLocalPlayer) 
				Run.After (0.5f, () => {
					ActionCardController._.AnimateAction (ActionCardController._.ActionPlayer, Moveup, StockType).Done (() => {
						StockMarketInfoController._.MoveStock (StockType, Amount, Moveup, true).Done (() => {
							def.Resolve();
						});
					});
				});
			else {
				StockMarketInfoController._.MoveStock (StockType, Amount, Moveup, ActionCardController._.IsActionPhase).Done (() => {
					def.Resolve();
				});
			}
        }

        public string MessageAsString()
        {
            // Takes the prefab registered under "StockMovedHistory" from the pool, fills it with
            // this move and appends it to the history; the returned string carries no data about
            // the move.
            var go = TrashMan.spawn (Assets._04_Scripts.Specific.History.HistoryManager._.HistoryObjectDict ["StockMovedHistory"]);
            go.GetComponent<StockMovedHistory> ().Setup(StockType, Amount, Moveup);
            Assets._04_Scripts.Specific.History.HistoryManager._.AddElement(go);
            return "a";
        }
    }
}
