/*
 * Shows a MaverickMark card move between two stockpiles and records it in history. A pile index of
 * -1 on either side means there is no move, and the promise resolves at once. When the acting
 * player is not the active local player, the card is reparented to the movement layer and tweened
 * to the target pile while the investor card is shown. On that path the promise follows the
 * investor card, not the tween. For the local player, only the source pile's positions are
 * updated, and the promise follows that update.
 */
using System;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.Shared;

namespace Assets.Scripts.Commands
{
    public class DisplayMaverickMarkActionCommand : ICommand
    {
        public DisplayMaverickMarkActionCommand(Guid playerId, int frompile, int fromcardindex, int topile)
        {
            PlayerId = playerId;
            Frompile = frompile;
            Fromcardindex = fromcardindex;
            Topile = topile;
        }

        Guid PlayerId { get; set; }

        int Frompile { get; set; }

        int Fromcardindex { get; set; }

        int Topile { get; set; }

        #region ICommand Members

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
            //If there is no Maverick Mark Card in the Stockpile, the control is resolved immediately
            if (Frompile == -1 || Topile == -1)
            {
                def.Resolve();
            }
            else
            {
                // Both piles are fetched by index before branching, but the target pile is used
                // only on the remote path.
                Stockpile oldPile = StockpileController._.GetStockpile(Frompile);
                Stockpile newPile = StockpileController._.GetStockpile(Topile);

                //Move Animation when active Player isnt player performing the action
                if (PlayerId != MainGameScreenManager._.ActiveLocalPlayer)
                {
                    // Fromcardindex selects the card within the source pile, and the lookup
                    // happens now, before the delay.
                    CardDragController card = oldPile.GetToken(Fromcardindex);
                    // Placing the card under the movement layer's transform takes it out of the
                    // source pile's hierarchy before the tween starts.
                    card.transform.SetParent(MovementLayerManager.Instance.transform);
                    // The tween starts after a 0.5 delay and lasts half a GUI movement duration,
                    // so with a duration of 1 the card lands at 1.0 after this call.
                    Run.After(0.5f, () =>
                            {
                                Go.to(card.transform, ParameterHolder._.GUIMovementDuration * 0.5f,
                                      new GoTweenConfig().position(newPile.transform.position)
                                          .onComplete(a =>
                                                      {
                                                          // The card joins the target pile, and the source
                                                          // pile is re-laid out, only on arrival, so both
                                                          // piles keep their old layout during the flight.
                                                          newPile.AddCard(card, false, false);
                                                          oldPile.UpdatePilePositions();
                                                      }
                                                      )
                                    );
                            }
                        );

                    // def waits for the investor card rather than the tween, so the next command
                    // may begin before the card has landed.
                    InvestorController._.Show(InvestorType.MaverickMark, false).Done(() => { def.Resolve(); });
                }
                else
                {
                    // On the local path no card is animated here; the source pile's position
                    // update is awaited instead.
                    oldPile.UpdatePilePositions().Done(() => { def.Resolve(); });
                }
            }
        }

        public string MessageAsString()
        {
            GameObject go =
                TrashMan.spawn(
                    HistoryManager._.HistoryObjectDict["MaverickMarkHistory"],
                    new Vector3(0, 0, 0),
                    new Quaternion());
            // All four values, including any -1 pile index, go into the history entry.
            go.GetComponent<MaverickMarkHistory>().Setup(PlayerId, Frompile, Fromcardindex, Topile);

            HistoryManager._.AddElement(go);

            return "a";
        }

        #endregion
    }
}
