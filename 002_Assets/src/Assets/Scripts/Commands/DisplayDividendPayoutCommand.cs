/*
 * Plays a dividend payout for one stock type and records it in history. The two market animations
 * run strictly one after the other: first the stock flashes, then the dividend animation plays
 * with the amount, and only then does the promise resolve. No player identity is involved, because
 * the amount is tied to the stock type alone.
 */
using System;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.Shared;

namespace Assets.Scripts.Commands
{
    public class DisplayDividendPayoutCommand : ICommand
    {
        public DisplayDividendPayoutCommand(StockType stockType, int amount)
        {
            StockType = stockType;
            Amount = amount;
        }

        StockType StockType { get; set; }
        int Amount { get; set; }


        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            try
            {
                DoExecute(def);
            }
            catch (Exception e)
            {
                def.Reject(e);
            }


            return def.Promise();
        }

        void DoExecute(Deferred<Exception> def)
        {
            //Shortcut if set by player
            if (MainGameScreenManager.Instance.SkipAnimations)
            {
                def.Resolve();
                return;
            }

            // DividendAnimation starts inside the flash's Done callback, so it never overlaps the
            // flash, and a flash that never completes would leave the promise pending.
            StockMarketInfoController._.FlashStock(StockType, 2)
                .Done(() =>
                        {
                            StockMarketInfoController._.DividendAnimation(StockType, Amount)
                                .Done(() =>
                                        {
                                            def.Resolve();
                                        }
                                    );
                        }
                    );
        }


        public string MessageAsString()
        {
            GameObject go =
                TrashMan.spawn(
                    HistoryManager._.HistoryObjectDict["DividendPayoutHistory"],
                    new Vector3(0, 0, 0),
                    new Quaternion());
            // Setup takes only the stock type and the amount, the same two values given to the
            // constructor.
            go.GetComponent<DividendPayoutHistory>().Setup(StockType, Amount);

            HistoryManager._.AddElement(go);
            return "a";
        }
    }
}
