/*
 * Presents a majority-shareholder payout for one stock type. The showcase opens, the shareholders
 * are marked, their cash animates, and the showcase closes before the promise resolves. Timing
 * uses two fixed delays scaled from the GUI movement duration: 1.5 times before the payout and 2.5
 * times before closing. With a duration of 1, the showcase therefore stays open for 4 plus its own
 * opening animation. No history entry is created.
 */
using System;
using System.Collections.Generic;
using _GarvoVoLibs;
using garvoVo.Logic.SXP.Model;
using Promises;

namespace Assets.Scripts.Commands
{
    public class DisplayMajorityShareholderCommand : ICommand
    {
        public DisplayMajorityShareholderCommand(StockType stockType, List<Guid> majorityholders, int stockamount,
                                                 int totalincome)
        {
            StockType = stockType;
            // Each holder in this list is later given the full Totalincome, not a divided share of
            // it.
            Majorityholders = majorityholders;
            Stockamount = stockamount;
            Totalincome = totalincome;
        }

        StockType StockType { get; set; }

        List<Guid> Majorityholders { get; set; }

        int Stockamount { get; set; }

        int Totalincome { get; set; }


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

            StockMarketInfoController._.ShowShowCase(StockType, true)
                .Done(() =>
                        {
                            Run.After(ParameterHolder._.GUIMovementDuration * 1.5f, () =>
                                    {
                                        // All holders are marked in one call before any cash
                                        // animates.
                                        PlayerScoringController._.SetShareHolder(StockType, Majorityholders);

                                        // The SetCash promises are not awaited, so every holder's
                                        // cash animation starts together and the close delay below
                                        // is timed from here. With an empty list, no cash changes,
                                        // but the showcase still opens and closes.
                                        for (int i = 0; i < Majorityholders.Count; i++)
                                        {
                                            PlayerInfoController._.GetPlayerInfo(Majorityholders[i])
                                                .SetCash(Totalincome);
                                        }

                                        Run.After(ParameterHolder._.GUIMovementDuration * 2.5f, () =>
                                                {
                                                    StockMarketInfoController._.ShowShowCase(StockType, false)
                                                        .Done(() =>
                                                                {
                                                                    def.Resolve();
                                                                }
                                                            );
                                                }
                                            );
                                    }
                                );
                        }
                    );
        }

        public string MessageAsString()
        {
            // Returns an empty string, so this command adds no history entry.
            return string.Empty;
        }
    }
}
