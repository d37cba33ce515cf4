/*
 * Animates an income payout to one player across a list of stock types. It first switches the
 * portfolio view to that player. It then schedules one staggered step per stock type; each step
 * highlights the stock and passes the player's cash share to the player info panel. Split stocks
 * are highlighted directly, while others are revealed first, which takes an extra movement
 * duration. The deferred resolves one movement duration after the last step's slot, and
 * MessageAsString records a history row.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.SXP.Model;
using Promises;
using Assets._04_Scripts.Specific.History;
using UnityEngine;

namespace Assets.Scripts.Commands
{
    public class DisplayAgileAnaCommand : ICommand
    {

        public DisplayAgileAnaCommand(Guid playerId, int totalincome, List<StockType> stocktypes)
        {
            PlayerId = playerId;
            Totalincome = totalincome;
            Stocktypes = stocktypes;
        }

        private void DoExecute(Deferred<Exception> def)
        {
            if (MainGameScreenManager.Instance.SkipAnimations)
            {
                def.Resolve();
                return;
            }
            GameData<Game, Player, Statistics> gameData = GameHolder.@_.GetCurrentGameData();
            Player activePlayer = gameData.Data.Players[MainGameScreenManager.@_.ActivePlayer];
            Player destplayer = gameData.Data.Players[PlayerId];
            // The split-share table is read from the active player's data. Its first index is the
            // target player's position in the sorted guid list, and its second index is the stock
            // type's numeric value.
            int playerIndex = gameData.Data.PlayerGuidsSorted.IndexOf(PlayerId);

            PortfolioController.@_.SwitchToPlayer(PlayerId).Done(() =>
            {
                float movementTime = 0;

                // Worked timing with D = GUIMovementDuration and two types, the first split and
                // the second not: step 1 starts at 0, step 2 at D, and resolve comes at D + 2D + D
                // = 4D.
                for (int i = 0; i < Stocktypes.Count; i++)
                {
                    bool isSplit = true;
                    if (activePlayer.NumberSplitShares[playerIndex][(int)Stocktypes[i]] == 0) isSplit = false;
                    // The stock type is copied into a local because the for-loop variable i is
                    // shared by all closures. By the time the delayed lambdas run, i would already
                    // equal Count.
                    StockType stockType = Stocktypes[i];
                    Run.After(movementTime, () =>
                    {
                        // A non-split stock waits one movement duration before its cash update, so
                        // the cash changes after the reveal has had time to play.
                        float agileAnalystOverlayDelay = 0;
                        if (isSplit)
                        {
                            PortfolioController.@_.GetSplitPortfolioStock((int)stockType).Highlight();
                        }
                        else
                        {
                            agileAnalystOverlayDelay = ParameterHolder.@_.GUIMovementDuration;
                            PortfolioController.@_.RevealStock(PlayerId, stockType).Done(() =>
                            {
                                PortfolioController.@_.GetPortfolioStock((int)stockType).Highlight();
                            });
                        }
                        Run.After(agileAnalystOverlayDelay, () =>
                        {
                            // Integer division gives an equal share per step; for example, 100
                            // income over 3 types passes 33 on each step. An empty list never gets
                            // here, because the loop does not run.
                            PlayerInfoController.@_.GetPlayerInfo(PlayerId).SetCash(Totalincome / Stocktypes.Count);
                        });
                    });
                    movementTime += isSplit ? ParameterHolder.@_.GUIMovementDuration * 1 : ParameterHolder.@_.GUIMovementDuration * 2;
                }
                // The extra duration gives the last step's highlight and cash update time to
                // finish before the command resolves.
                movementTime += ParameterHolder.@_.GUIMovementDuration;

                Run.After(movementTime, () =>
                {
                    def.Resolve();
                });
            });
        }

        public string MessageAsString()
        {
            GameObject agile = TrashMan.spawn(HistoryManager.@_.HistoryObjectDict["AgileAnaHistory"]);
            agile.GetComponent<AgileAnaHistory>().Setup(PlayerId, Totalincome, Stocktypes);
            HistoryManager.@_.AddElement(agile);
            return "a";
        }

        private Guid PlayerId { get; set; }

        private int Totalincome { get; set; }

        private List<StockType> Stocktypes { get; set; }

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
