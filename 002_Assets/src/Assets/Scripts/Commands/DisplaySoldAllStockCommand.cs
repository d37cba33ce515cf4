/*
 * Animates a player selling their whole portfolio. It switches to PlayerId's portfolio, reveals
 * all stocks using RegularShares, then sells using both RegularShares and SplitShares, starting
 * each step in the previous one's Done. The Execute promise resolves after the sale animation, and
 * no history element is recorded.
 */
using System;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplaySoldAllStockCommand : ICommand
    {
        private Guid PlayerId { get; set; }
        private int Totalincome { get; set; }
        private int[] RegularShares { get; set; }
        private int[] SplitShares { get; set; }

        public DisplaySoldAllStockCommand(Guid playerId, int totalincome, int[] regular, int[] split)
        {
            this.PlayerId = playerId;
            this.Totalincome = totalincome;
            this.RegularShares = regular;
            this.SplitShares = split;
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

	        // The nesting means a failure to complete any step leaves the later steps, and the
	        // resolve, unstarted.
	        PortfolioController.@_.SwitchToPlayer(PlayerId).Done(() =>
	        PortfolioController.@_.RevealAllStocks(this.PlayerId, this.RegularShares).Done(() =>
	        PortfolioController.@_.SellAllStocks(this.PlayerId, this.RegularShares, this.SplitShares).Done(() =>
	        {
		        def.Resolve();
	        })));
        }
        
        /// <summary>
        /// Returns String.Empty and creates no history element.
        /// </summary>
        public String MessageAsString()
        {
            return String.Empty;
        }
    }
}
