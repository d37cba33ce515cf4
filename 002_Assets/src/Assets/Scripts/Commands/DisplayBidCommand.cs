/*
 * Shows a bid on a stockpile. It reveals the piles and sets up bidding for the player. For a
 * player other than the active local one, it then moves a meeple onto the pile, marks the bid at
 * the new meeple index, updates the pile's owner, and resolves after fixed pauses. For the local
 * player it resolves right after the setup.
 */
using System;
using garvoVo.Logic.SXP.Model;
using Promises;
using Assets._04_Scripts.Specific.History;
using UnityEngine;

namespace Assets.Scripts.Commands
{

    public class DisplayBidCommand : ICommand
    {

        public DisplayBidCommand(Guid playerId, int pileindex, int newmeepleindex, bool cunningCarlosBlocker)
        {
            PlayerId = playerId;
            Pileindex = pileindex;
            Newmeepleindex = newmeepleindex;
            CunningCarlosBlocker = cunningCarlosBlocker;
        }

        private void DoExecute(Deferred<Exception> def)
        {
            if (MainGameScreenManager.Instance.SkipAnimations)
            {
                def.Resolve();
                return;
            }

            // ShowPiles and SetupBidding run for every player, including the local one, so the
            // piles are visible even when no animation follows.
            StockpileController.@_.ShowPiles();
            StockpileController.@_.SetupBidding(PlayerId);

            // The local player's bid is not animated here; only other players' bids get the meeple
            // movement.
            if (PlayerId != MainGameScreenManager.@_.ActiveLocalPlayer)
            {

                Stockpile pile = StockpileController.@_.GetStockpile(Pileindex);
                StockpileController.@_.AddMeepleToStockPile(PlayerId, Pileindex).Done(() =>
                {
                    pile.BidOnStockpile(Newmeepleindex, false, PlayerId);
                    // The owner update comes 0.3 after the meeple lands, and the command resolves
                    // 0.7 later, about 1.0 in total.
                    Run.After(0.3f, () =>
                    {
                        pile.UpdateOwner(PlayerId);
                        Run.After(0.7f, () =>
                        {
                            def.Resolve();
                        });
                    });
                });
            }
            else
            {
                def.Resolve();
            }
        }

        public string MessageAsString()
        {
            GameObject bid = TrashMan.spawn(HistoryManager.@_.HistoryObjectDict["BidHistory"]);
            // CunningCarlosBlocker is used only by the history row, never by the animation.
            bid.GetComponent<BidHistory>().Setup(PlayerId, Pileindex, Newmeepleindex, CunningCarlosBlocker);
            HistoryManager.@_.AddElement(bid);
            return "a";
        }

        private Guid PlayerId { get; set; }

        private int Pileindex { get; set; }

        private int Newmeepleindex { get; set; }

        private bool CunningCarlosBlocker { get; set; }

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
