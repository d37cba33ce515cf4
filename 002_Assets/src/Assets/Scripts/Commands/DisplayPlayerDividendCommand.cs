/*
 * Animates a dividend payout for one player and stock type, then logs it. DoExecute derives a
 * per-share cash value from Totalincome and the two share counts. It then reveals the regular
 * shares, highlights the stock and adds cash for them. Next it highlights the split stock and adds
 * cash for the double shares. Each step waits on the previous promise, and the Execute promise
 * resolves after the last cash update.
 */
using System;
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayPlayerDividendCommand : ICommand
    {
        private Guid PlayerId { get; set; }
        private StockType StockType { get; set; }
        private int Totalincome { get; set; }
        private int Regulardividends { get; set; }
        private int Doubledividends { get; set; }

        public DisplayPlayerDividendCommand(Guid playerId, StockType stockType, int totalincome, int regulardividends, int doubledividends)
        {
            this.PlayerId = playerId;
            this.StockType = stockType;
            this.Totalincome = totalincome;
            this.Regulardividends = regulardividends;
            this.Doubledividends = doubledividends;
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

	        // Double-dividend shares count twice. Example: Totalincome 60, 2 regular, 1 double
	        // gives 60 / 4 = 15, so SetCash receives 30 and then 30. Integer division drops any
	        // remainder: 50 / 4 = 12, so SetCash receives 24 and 24. If both counts are zero the
	        // division throws, and Execute rejects.
	        var singleCash = this.Totalincome / (this.Regulardividends + 2 * this.Doubledividends);

	        PortfolioController.@_.RevealStock(this.PlayerId, this.StockType, this.Regulardividends).Done(() =>
            {
		        // The regular stock is highlighted only after the reveal animation completes.
		        PortfolioController.@_.GetPortfolioStock((int) StockType).Highlight();
                PlayerInfoController.@_.GetPlayerInfo(PlayerId).SetCash(singleCash * this.Regulardividends).Done(() =>
                {
		        PortfolioController.@_.GetSplitPortfolioStock((int) StockType).Highlight();
                    // The second amount covers the double shares at twice the single value.
                    PlayerInfoController.@_.GetPlayerInfo(PlayerId).SetCash(singleCash * 2 * this.Doubledividends).Done(() =>
                    {
                        def.Resolve();
                    });
                });
            });
        }
        
        public String MessageAsString()
        {
            var historyElement = TrashMan.spawn(HistoryManager.@_.HistoryObjectDict["PlayerDividendHistory"]);
            historyElement.GetComponent<PlayerDividendHistory>().Setup(this.PlayerId, this.StockType, this.Totalincome, this.Regulardividends, this.Doubledividends);
            HistoryManager.@_.AddElement(historyElement);
            return "a";
        }
    }
}
