/*
 * Reveals a player's private forecasts on the stock market view one after another, but only on the
 * active local player's screen. DoExecute refreshes predictions, then schedules one reveal per
 * ForecastPair at a growing delay. It resolves half a second after the last slot. For any other
 * player, or with animations skipped, it resolves immediately, and MessageAsString records
 * nothing.
 */
using System;
using System.Collections.Generic;
using _GarvoVoLibs;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayPlayerForecastCommand : ICommand
    {
        private Guid PlayerId { get; set; }
        private List<ForecastPair> ForecastPairs { get; set; }

        public DisplayPlayerForecastCommand(Guid playerId, List<ForecastPair> forecastPairs)
        {
            this.PlayerId = playerId;
            this.ForecastPairs = forecastPairs;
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
	        
	        Db.LogWarning("----- Forecast for: " + this.PlayerId);
	        // Sanity check: only reveal forecast for active player
	        if (this.PlayerId == MainGameScreenManager.@_.ActiveLocalPlayer)
	        {
		        // Each pair takes GUIMovementDuration + 1.2. With a duration of 1 and three pairs,
		        // reveals start at 0, 2.2 and 4.4, and the promise resolves at 6.6 + 0.5 = 7.1.
		        var delay = 0.0f;	// Last grand total delay
		        StockMarketInfoController.@_.UpdatePredictions(false);
		        for (var i = 0; i < this.ForecastPairs.Count; i++)
		        {
			        // fp is copied per iteration so each scheduled callback reveals its own pair;
			        // a closure over i would read the value i has after the loop ends.
			        var fp = this.ForecastPairs[i];
			        Db.LogWarning("Forecast Type: " + this.ForecastPairs[i].ForecastType);
			        Db.LogWarning("Stock Type: " + this.ForecastPairs[i].StockType);
			        Db.LogWarning("Only knowledge: " + this.ForecastPairs[i].Onlyknowledge);

			        delay.After(() =>
			        {
				        // The reveal's own promise is not awaited; timing comes only from the
				        // fixed delays.
				        StockMarketInfoController.@_.RevealForecast(fp, false, false);
			        });
			        
			        // Update total delay
			        delay += (ParameterHolder.@_.GUIMovementDuration + 1.2f);
		        }

		        // Wait some additional time before resolving
		        (delay + 0.5f).After(() =>
		        {
			        // An empty ForecastPairs list still waits 0.5 before resolving.
			        def.Resolve();
		        });
	        }
	        else
	        {
		        def.Resolve();
	        }
        }
        
        /// <summary>
        /// No history element is created, so these private forecasts never reach the history panel.
        /// </summary>
        public String MessageAsString()
        {
			return String.Empty;
        }
    }
}
