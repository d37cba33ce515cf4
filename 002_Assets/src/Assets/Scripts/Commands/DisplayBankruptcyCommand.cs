/*
 * Plays a stock's bankruptcy on the market display. The stock flashes first, then the bankruptcy
 * animation plays, and the stock is reset last; each step starts only when the previous promise
 * completes. When animations are skipped, the command resolves immediately and this command never
 * calls ResetStock. MessageAsString adds a history row.
 */
using System;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.Model;
using Promises;
using Assets._04_Scripts.Specific.History;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayBankruptcyCommand : ICommand
    {
        public DisplayBankruptcyCommand(StockType stockType)
        {
            StockType = stockType;
        }

        private void DoExecute(Deferred<Exception> def)
        {
            if (MainGameScreenManager.Instance.SkipAnimations)
            {
                def.Resolve();
                return;
            }
            StockMarketInfoController.@_.FlashStock(StockType, 2).Done(() =>
            {
                StockMarketInfoController.@_.BankruptcyAnimation(StockType).Done(() =>
                {
                    // ResetStock runs before Resolve, so anything waiting on the returned promise
                    // starts only after the stock has been reset.
                    StockMarketInfoController.@_.ResetStock(StockType);
                    def.Resolve();
                });
            });

        }

        /// <summary>
        /// Like the other display commands, this returns "a", and its real effect is the spawned
        /// BankruptcyHistory element.
        /// </summary>
        public string MessageAsString()
        {
            GameObject bankruptcy = TrashMan.spawn(HistoryManager.@_.HistoryObjectDict["BankruptcyHistory"]);
            bankruptcy.GetComponent<BankruptcyHistory>().Setup(StockType);
            HistoryManager.@_.AddElement(bankruptcy);
            return "a";
        }

        private StockType StockType { get; set; }

        public Promise<Exception> Execute()
        {
            Deferred<Exception> deferred = new Deferred<Exception>();
            try
            {
                DoExecute(deferred);
            }
            catch (Exception exception)
            {
                deferred.Reject(exception);
            }
            return deferred.Promise();
        }
    }
}
