/*
 * Shows a forecast being revealed and resolved, pointing at the player it concerns when that
 * player has portrait info. DoExecute closes the selling view. It then either raises an alert and
 * flags the stock on the portrait and waits twice GUIMovementDuration, or shows the LoudLucy
 * display and waits zero. After the delay it undarkens the market, reveals Pair, clears the alert
 * and resolves. Hidden is read only for the history entry.
 */
using System;
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayRevealAndResolveForecastCommand : ICommand
    {
        private Guid PlayerId { get; set; }
        private bool Hidden { get; set; }
        private ForecastPair Pair { get; set; }

        public DisplayRevealAndResolveForecastCommand(Guid playerId, bool hidden, ForecastPair pair)
        {
            this.PlayerId = playerId;
            this.Hidden = hidden;
            this.Pair = pair;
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
	        
	        var pInfo = PlayerInfoController.@_.GetPlayerInfo(PlayerId);
	        
	        SellingController.@_.ShowSelling(false, PlayerId);

	        var delay = 0.0f;
	        // pInfo is null-checked here and again in the reveal callback; a null result takes the
	        // LoudLucy branch and skips both alert steps.
	        if (pInfo != null) {
		        pInfo.ShowAlert(true, Pair.StockType);
		        pInfo.ShowForecast((int)Pair.StockType);      
		        // With GUIMovementDuration 0.5 the reveal waits 1.0 after the alert; in the null
		        // branch the delay stays 0.
		        delay += ParameterHolder.@_.GUIMovementDuration * 2.0f;  
	        } else {
                StockMarketInfoController.@_.ShowLoudLucy();
	        }
	        

	        delay.After(() =>
	        {
                StockMarketInfoController.@_.Darken(false);
                StockMarketInfoController.@_.RevealForecast(Pair, false, false).Done(() =>
                {
	                // The alert is switched off only after the reveal has finished, and before
	                // resolving.
	                if (pInfo != null) {
                        pInfo.ShowAlert(false, Pair.StockType);               
	                }

                    def.Resolve();
                });
	        });
        }
        
        public String MessageAsString()
        {
            var historyElement = TrashMan.spawn(HistoryManager.@_.HistoryObjectDict["RevealAndResolveForecastHistory"]);
            historyElement.GetComponent<RevealAndResolveForecastHistory>().Setup(PlayerId, Hidden, Pair);
            HistoryManager.@_.AddElement(historyElement);
            return "a";
        }
    }
}
