/*
 * Animates a player selling bonds. The portfolio view switches to PlayerId, and once that finishes
 * SellBonds runs with Totalincome. The Execute promise resolves after the sale animation, and
 * MessageAsString adds no history.
 */
using System;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayPlayerSoldBondsCommand : ICommand
    {
        private Guid PlayerId { get; set; }
        private int Amount { get; set; }
        private int Totalincome { get; set; }

        public DisplayPlayerSoldBondsCommand(Guid playerId, int amount, int totalincome)
        {
            this.PlayerId = playerId;
            this.Amount = amount;
            this.Totalincome = totalincome;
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
	        
	        // SellBonds starts only after the switch completes, so the sale plays on that player's
	        // portfolio.
	        PortfolioController.@_.SwitchToPlayer(PlayerId).Done(() =>
		    PortfolioController.@_.SellBonds(PlayerId, Totalincome).Done(() =>
		    {
			    
                def.Resolve();
	        }));	        
        }
        
        /// <summary>
        /// Bond sales produce no history entry.
        /// </summary>
        public String MessageAsString()
        {
            return String.Empty;
        }
    }
}
