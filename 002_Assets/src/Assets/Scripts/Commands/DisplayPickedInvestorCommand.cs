/*
 * Highlights the investors a player picked and logs the pick to history. DoExecute undarkens the
 * stock market view, then has the player's portrait highlight the Investors list. The Execute
 * promise resolves when that highlight completes, or at once when animations are skipped.
 */
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayPickedInvestorCommand : ICommand
    {
        private Guid PlayerId { get; set; }
        private List<InvestorType> Investors { get; set; }

        public DisplayPickedInvestorCommand(Guid playerId, List<InvestorType> investors)
        {
            this.PlayerId = playerId;
            this.Investors = investors;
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

	        // Darken(false) is called on every animated run, before the highlight starts.
	        StockMarketInfoController.@_.Darken(false);
	        // GetPlayerInfo must return a portrait for PlayerId; if it throws here, Execute turns
	        // that into a rejection.
	        PlayerInfoController.@_.GetPlayerInfo(this.PlayerId).HighlightInvestors(this.Investors).Done(() => { def.Resolve(); });
        }
        
        /// <summary>
        /// Investors is handed to Setup as the same list instance the command holds.
        /// </summary>
        public String MessageAsString()
        {
            var historyElement = TrashMan.spawn(HistoryManager.@_.HistoryObjectDict["PickedInvestorHistory"]);
            historyElement.GetComponent<PickedInvestorHistory>().Setup(PlayerId, Investors);
            HistoryManager.@_.AddElement(historyElement);
            return "a";
        }
    }
}
