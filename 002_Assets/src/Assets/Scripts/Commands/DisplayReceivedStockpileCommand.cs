/*
 * Animates a player receiving a stockpile they paid for, and logs it. DoExecute hides the demand
 * marker and, when the player owns DiscountDonald, shows that investor card. It then asks the
 * stockpile at Stockpileindex to become the player's stock, passing the cost as a negative amount.
 * The Execute promise resolves after that conversion and a refresh of the player's stock display.
 */
using System;
using System.Linq;
using _GarvoVoLibs;
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayReceivedStockpileCommand : ICommand
    {
        private Guid PlayerId { get; set; }
        private int Stockpileindex { get; set; }
        private int Cost { get; set; }

        public DisplayReceivedStockpileCommand(Guid playerId, int stockpileindex, int cost)
        {
            this.PlayerId = playerId;
            this.Stockpileindex = stockpileindex;
            this.Cost = cost;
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

	        var currentGame = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.@_.GetCurrentGameData();
	        
	        // Logs the expected cash after paying; for example CurrentCash 50 and Cost 20 prints
	        // 30. This only reads CurrentCash and does not change it.
	        Db.LogWarning("Pay $" + Cost + "k. new Money: " + (PlayerInfoController.@_.GetPlayerInfo(this.PlayerId).CurrentCash - Cost));
	        
	        PlayerInfoController.@_.HideDemandMarker();

	        // DiscountDonald owners get the investor card shown alongside the purchase; that promise is not
	        // awaited.
	        if (currentGame.Data.Players[this.PlayerId].Investors.Contains(InvestorType.DiscountDonald))
	        {
		        InvestorController.@_.Show(InvestorType.DiscountDonald);
	        }
	        
	        // Convert stockpile to stock
	        var stockpile = StockpileController.@_.GetStockpile(this.Stockpileindex);
	        // Cost is passed negated, so a cost of 20 becomes -20. The second argument is true
	        // only when PlayerId is the active local player.
	        stockpile.ReceiveStockpile(this.PlayerId, PlayerId == MainGameScreenManager.@_.ActiveLocalPlayer, Cost * -1).Done(() =>
	        {
		        // Stock counts on the portrait refresh only after the stockpile animation
		        // finishes, and the command resolves right after.
		        PlayerInfoController.@_.UpdateStocks(PlayerId);
		        def.Resolve();
	        });
        }
        
        public String MessageAsString()
        {
            var historyElement = TrashMan.spawn(HistoryManager.@_.HistoryObjectDict["ReceivedStockpileHistory"]);
            // History gets the positive Cost, not the negated value passed to the stockpile.
            historyElement.GetComponent<ReceivedStockpileHistory>().Setup(PlayerId, Stockpileindex, Cost);
            HistoryManager.@_.AddElement(historyElement);
            return "a";
        }
    }
}
