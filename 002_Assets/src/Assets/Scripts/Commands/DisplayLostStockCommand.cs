/*
 * Animates a player losing shares of one stock type, passing regular and split counts separately,
 * and records the same four values in history. Each step waits on the previous one: first the loss
 * animation, then the player info update and the switch back to the active player. The promise
 * resolves once that switch completes.
 */
using System;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.Shared;

namespace Assets.Scripts.Commands
{
    public class DisplayLostStockCommand : ICommand
    {
        public DisplayLostStockCommand(Guid playerId, StockType stockType, int losingregular, int losingsplit)
        {
            PlayerId = playerId;
            StockType = stockType;
            Losingregular = losingregular;
            Losingsplit = losingsplit;
        }

        Guid PlayerId { get; set; }

        StockType StockType { get; set; }

        int Losingregular { get; set; }

        int Losingsplit { get; set; }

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

            // LoseStock runs first, so the player's stock info is updated only after the loss
            // animation completes.
            PortfolioController._.LoseStock(PlayerId, StockType, Losingregular, Losingsplit)
                .Done(() =>
                        {
                            PlayerInfoController._.UpdateStocks(PlayerId);
                            // The view switches to the active player, not to PlayerId, so after
                            // showing another player's loss the portfolio returns to whoever holds
                            // the turn.
                            PortfolioController._.SwitchToPlayer(MainGameScreenManager._.ActivePlayer)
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
                    HistoryManager._.HistoryObjectDict["LostStockHistory"],
                    new Vector3(0, 0, 0),
                    new Quaternion());
            // History receives the same regular and split counts that were animated.
            go.GetComponent<LostStockHistory>().Setup(PlayerId, StockType, Losingregular, Losingsplit);

            HistoryManager._.AddElement(go);

            return "a";
        }
    }
}
