/*
 * Animates the start of a new round and logs it to history. With animations on, DoExecute switches
 * the portfolio view to the active player and clears forecast markers on the portraits. It then
 * waits for the stock market forecast to hide before showing the banner for CurrentRoundIndex. The
 * Execute promise resolves only after that banner finishes.
 */
using System;
using _GarvoVoLibs;
using Assets._04_Scripts.Specific.History;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayNewRoundCommand : ICommand
    {
        private int CurrentRoundIndex { get; set; }

        public DisplayNewRoundCommand(int currentRoundIndex)
        {
            this.CurrentRoundIndex = currentRoundIndex;
        }

        public Promise<Exception> Execute()
        {
            var deferred = new Deferred<Exception>();
            try
            {
                this.DoExecute(deferred);
            }
            catch (Exception exception)
            {
                deferred.Reject(exception);
            }

            return deferred.Promise();
        }

        private void DoExecute(Deferred<Exception> def)
        {
	        if(MainGameScreenManager.Instance.SkipAnimations)
	        {
		        def.Resolve();
		        return;
	        }
	        
	        Db.LogWarning("NEW ROUND");
		
            PortfolioController.@_.SwitchToPlayer(MainGameScreenManager.@_.ActivePlayer);
            PlayerInfoController.@_.ResetForecasts();

            // The round display is started inside the hide callback, so the old forecast is gone
            // before the new round appears.
            StockMarketInfoController.@_.HideForecast().Done(() =>
            {
                RoundDisplayController.@_.DisplayRound(this.CurrentRoundIndex).Done(() => { def.Resolve(); });
            });
        }
        
        /// <summary>
        /// Records a NewRoundHistory entry whether or not animations were skipped.
        /// </summary>
        public String MessageAsString()
        {
            var historyElement = TrashMan.spawn(HistoryManager.@_.HistoryObjectDict["NewRoundHistory"]);
            historyElement.GetComponent<NewRoundHistory>().Setup(this.CurrentRoundIndex);
            HistoryManager.@_.AddElement(historyElement);
            return "a";
        }
    }
}
