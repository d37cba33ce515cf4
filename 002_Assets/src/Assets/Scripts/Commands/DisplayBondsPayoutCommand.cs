/*
 * Plays one player's bond payout on screen and records it in the history panel. Execute wraps
 * DoExecute in a Deferred, so the caller gets one promise that settles when the animation chain
 * ends. When animations are skipped or the income is zero, the promise resolves at once with no
 * visual change. Otherwise the portfolio switches to the player, the cash display animates, and
 * the promise resolves when that cash update completes. MessageAsString does not depend on Execute
 * and adds a new history entry each time it is called.
 */
using System;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;
using Assets._04_Scripts.Specific.History;
using Assets.Scripts.Shared;

namespace Assets.Scripts.Commands
{
    public class DisplayBondsPayoutCommand : ICommand
    {
        public DisplayBondsPayoutCommand(Guid playerId, int totalincome)
        {
            PlayerId = playerId;
            Totalincome = totalincome;
        }

        Guid PlayerId { get; set; }
        int Totalincome { get; set; }

        void DoExecute(Deferred<Exception> def)
        {
            //Shortcut if set by player
            if (MainGameScreenManager.Instance.SkipAnimations)
            {
                def.Resolve();
                return;
            }


            // The player is looked up here, outside the callbacks, so that the investor list and
            // bond count are at hand once the portfolio switch completes; an exception from this
            // lookup is caught by Execute and rejects the promise.
            GameData<Game, Player, Statistics> gameData = GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData();
            Player player = gameData.Data.Players[PlayerId];

            if (Totalincome != 0)
            {
                PortfolioController._.SwitchToPlayer(PlayerId)
                    .Done(() =>
                        {
                            // The investor card is shown only when the player holds LucrativeLi
                            // and at least one bond. Its Show promise is not awaited, so it plays
                            // alongside the highlight and the cash animation.
                            if (player.Investors.Contains(InvestorType.LucrativeLi) && player.Bonds > 0)
                            {
                                InvestorController._.Show(InvestorType.LucrativeLi, false);
                            }

                            PortfolioController._.BondCounter.Highlight();
                            // SetCash receives the income unchanged, for example 300, and def
                            // resolves only when that cash animation completes.
                            PlayerInfoController._.GetPlayerInfo(PlayerId)
                                .SetCash(Totalincome)
                                .Done(() =>
                                        {
                                            def.Resolve();
                                        }
                                    );
                        }
                    );
            }
            else
            {
                def.Resolve();
            }
        }

        public string MessageAsString()
        {
            GameObject go =
                TrashMan.spawn(
                    HistoryManager._.HistoryObjectDict["BondsPayoutHistory"],
                    new Vector3(0, 0, 0),
                    new Quaternion());
            go.GetComponent<BondsPayoutHistory>().Setup(PlayerId, Totalincome);
            HistoryManager._.AddElement(go);

            // Returns a fixed string after the entry is added; the entry itself carries the player
            // and the income.
            return "a";
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();

            // Only exceptions thrown before DoExecute returns are caught; errors raised later
            // inside Done or Run.After callbacks never reach this catch.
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
