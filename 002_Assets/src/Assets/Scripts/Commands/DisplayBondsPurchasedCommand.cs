/*
 * Animates one player's bond purchase and adds a matching history entry. There are two paths. When
 * the buyer is the active local player, BondsController runs the whole purchase animation. For any
 * other player, the portfolio switches to the buyer, the cash is reduced, and the bond counter is
 * raised by the bought amount after timed delays. The Deferred from Execute is resolved only at
 * the end of whichever chain runs, or at once when animations are skipped.
 */
using System;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.Shared;

namespace Assets.Scripts.Commands
{
    public class DisplayBondsPurchasedCommand : ICommand
    {
        public DisplayBondsPurchasedCommand(Guid playerId, int totalcost, int bondsamount)
        {
            PlayerId = playerId;
            Totalcost = totalcost;
            Bondsamount = bondsamount;
        }

        Guid PlayerId { get; set; }
        int Totalcost { get; set; }
        int Bondsamount { get; set; }

        void DoExecute(Deferred<Exception> def)
        {
            //Shortcut if set by player
            if (MainGameScreenManager.Instance.SkipAnimations)
            {
                def.Resolve();
                return;
            }

            // The local player's own purchase goes through the dedicated buy animation, which
            // receives both the bond amount and the total cost.
            if (PlayerId == MainGameScreenManager._.ActiveLocalPlayer)
            {
                BondsController._.AnimateBuyBonds(PlayerId, Bondsamount, Totalcost)
                    .Done(() =>
                        {
                            def.Resolve();
                        }
                    );
            }
            else
            {
                PortfolioController._.SwitchToPlayer(PlayerId)
                    .Done(() =>
                        {
                            // Totalcost is negated so SetCash shows a deduction; a cost of 200
                            // becomes -200.
                            PlayerInfoController._.GetPlayerInfo(PlayerId)
                                .SetCash(Totalcost * -1)
                                .Done(() =>
                                        {
                                            float t = 0;
                                            // When the counter reads zero, the portfolio positions
                                            // are updated before the counter is set, and the delay
                                            // t grows by three quarters of the GUI movement
                                            // duration. With a duration of 1, t becomes 0.75; with
                                            // a non-zero counter, t stays 0 and the counter
                                            // updates on the next Run.After.
                                            if (PortfolioController._.BondCounter.GetAmount() == 0)
                                            {
                                                PortfolioController._.UpdatePositions();
                                                t += ParameterHolder._.GUIMovementDuration * 0.75f;
                                            }

                                            Run.After(t, () =>
                                                    {
                                                        // The new count is the displayed amount plus the
                                                        // bought amount, so buying 3 bonds with 2 already
                                                        // shown sets the counter to 5.
                                                        PortfolioController._.BondCounter.Setup(
                                                            PortfolioController._.BondCounter.GetAmount() + Bondsamount,
                                                            true);
                                                        // def resolves half a movement duration after the
                                                        // counter update, which gives the counter change
                                                        // time to play before the next command runs.
                                                        Run.After(ParameterHolder._.GUIMovementDuration * 0.5f, () =>
                                                        {
                                                            def.Resolve();
                                                        });
                                                    }
                                                );
                                        }
                                    );
                        }
                    );
            }
        }

        public string MessageAsString()
        {
            GameObject go =
                TrashMan.spawn(
                    HistoryManager._.HistoryObjectDict["BondsPurchasedHistory"],
                    new Vector3(0, 0, 0),
                    new Quaternion());
            go.GetComponent<BondsPurchasedHistory>().Setup(PlayerId, Totalcost, Bondsamount);

            HistoryManager._.AddElement(go);

            return "a";
        }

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
    }
}
