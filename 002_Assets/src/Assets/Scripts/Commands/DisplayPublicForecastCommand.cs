/*
 * Reveals the public forecast on the stock market view and records it in history. The Execute
 * promise resolves when RevealForecast completes, or at once when animations are skipped.
 */
using System;
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayPublicForecastCommand : ICommand
    {
        private ForecastPair PublicForecast { get; set; }

        public DisplayPublicForecastCommand(ForecastPair publicForecast)
        {
            this.PublicForecast = publicForecast;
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
	        
	        // Unlike the private reveals in these commands, this call passes false as the second
	        // flag and true as the third.
	        StockMarketInfoController.@_.RevealForecast(this.PublicForecast, false, true).Done(() =>
	        {
                def.Resolve();
	        });

        }
        
        public String MessageAsString()
        {
            // Spawns a PublicForecastHistory element from the prefab stored under this key and
            // adds it to the history, regardless of SkipAnimations.
            var historyElement = TrashMan.spawn(HistoryManager.@_.HistoryObjectDict["PublicForecastHistory"]);
            historyElement.GetComponent<PublicForecastHistory>().Setup(this.PublicForecast);
            HistoryManager.@_.AddElement(historyElement);
            return "a";
        }
    }
}
