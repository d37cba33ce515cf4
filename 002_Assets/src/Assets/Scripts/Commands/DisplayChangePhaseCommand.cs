/*
 * Adjusts the board's panels when the game moves to a new phase, then resolves the promise so the
 * next display command can run. Each run that is not skipped switches the portfolio to the active
 * player and sets up the phase view. The switch then applies per-phase changes to market
 * darkening, markers, piles and pulses. Bond buying, information, supply, demand and investor
 * bidding wait one GUI movement duration before resolving. Action and selling resolve immediately,
 * movement waits for a second portfolio switch, and any unlisted phase resolves with only the
 * phase view set up.
 */
using System;
using garvoVo.Logic.SXP.Model;
using Promises;
using _GarvoVoLibs;

namespace Assets.Scripts.Commands
{
    public class DisplayChangePhaseCommand : ICommand
    {
        public DisplayChangePhaseCommand(GamePhase newPhase)
        {
            NewPhase = newPhase;
        }

        GamePhase NewPhase { get; set; }

        void DoExecute(Deferred<Exception> def)
        {
            //Shortcut if set by player
            if (MainGameScreenManager.Instance.SkipAnimations)
            {
                def.Resolve();
                return;
            }

            Db.LogWarning("CHANGE PHASE: " + NewPhase);

            // The promise of this switch is not awaited, so the phase-specific steps below start
            // while it may still be running.
            PortfolioController._.SwitchToPlayer(MainGameScreenManager._.ActivePlayer);


            PhaseViewController._.Setup(NewPhase);
            switch (NewPhase)
            {
                case GamePhase.BondbuyingPhase:
                    PlayerInfoController._.StopAllPulse();
                    // Only the information phase passes false to Darken; every other listed phase
                    // that touches the market passes true.
                    StockMarketInfoController._.Darken(true);
                    Run.After(ParameterHolder.Instance.GUIMovementDuration, () =>
                    {
                        def.Resolve();
                    });
                    break;
                case GamePhase.InformationPhase:
                    PlayerInfoController._.StopAllPulse();
                    BondsController.Instance.HidePiles();
                    StockMarketInfoController._.Darken(false);
                    Run.After(ParameterHolder.Instance.GUIMovementDuration, () =>
                    {
                        def.Resolve();
                    });
                    break;
                case GamePhase.SupplyPhase:
                    StockMarketInfoController._.Darken(true);
                    StockpileController._.ResetFrames();
                    StockpileController._.ShowPiles();
                    Run.After(ParameterHolder.Instance.GUIMovementDuration, () =>
                    {
                        def.Resolve();
                    });
                    break;
                case GamePhase.DemandPhase:
                    StockMarketInfoController._.Darken(true);
                    PlayerInfoController._.HideSupplyMarker();
                    StockpileController._.UpdatePiles(false);
                    Run.After(ParameterHolder.Instance.GUIMovementDuration, () =>
                    {
                        def.Resolve();
                    });
                    break;
                case GamePhase.ActionPhase:
                    ActionCardController._.StopActionPhase();
                    StockMarketInfoController._.Darken(true);
                    // Action and selling resolve without a delay, so the next command follows as
                    // soon as these hide calls return.
                    PlayerInfoController._.HideDemandMarker();
                    def.Resolve();
                    break;
                case GamePhase.SellingPhase:
                    ActionCardController._.StopActionPhase();
                    StockMarketInfoController._.Darken(true);
                    PlayerInfoController._.HideDemandMarker();
                    // Selling hides both the demand and action markers; the selling marker is
                    // hidden later, in the movement phase.
                    PlayerInfoController._.HideActionMarker();
                    def.Resolve();
                    break;
                case GamePhase.MovementPhase:
                    PlayerInfoController._.StopAllPulse();
                    // Unlike the switch at the top, this second switch to the active player is
                    // awaited, and the selling marker is hidden only after it completes.
                    PortfolioController._.SwitchToPlayer(MainGameScreenManager._.ActivePlayer)
                        .Done(() =>
                                {
                                    PlayerInfoController._.HideSellingMarker();
                                    def.Resolve();
                                }
                            );
                    break;
                case GamePhase.InvestorBiddingPhase:
                    StockMarketInfoController._.Darken(true);
                    StockpileController._.ShowPiles();
                    Run.After(ParameterHolder.Instance.GUIMovementDuration, () =>
                    {
                        def.Resolve();
                    });
                    break;
                default:
                    // Phases not listed above get only the phase view setup and resolve at once.
                    def.Resolve();
                    break;
            }
        }

        public string MessageAsString()
        {
            return string.Empty;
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
