/*
 * Starts the action-card phase for a player and hands control to the matching actor. When the AI
 * plays for that player, its DoActionCard runs. When the player is the active local one, their
 * hand and action cards are prepared. Otherwise a waiting prompt is shown. ActionCardController's
 * current ActionPlayer tells a repeat call for the same player apart from a change of player, and
 * decides whether a new game snapshot is stored.
 */
using Promises;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.AI;
using Assets.Scripts.AIBehaveRuntime;
using I2.Loc;

namespace Assets.Scripts.Commands
{
    public class InteractionActionCardCommand : ICommand
    {
        public InteractionActionCardCommand(System.Guid playerId, bool canUseCrazyCramer, bool canUseCleverChanda)
        {
            this.PlayerId = playerId;
            this.CanUseCrazyCramer = canUseCrazyCramer;
            this.CanUseCleverChanda = canUseCleverChanda;
        }

        private void DoExecute(Deferred<System.Exception> def)
        {
            var game = GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData();

            // Compared before ActivateActionPhase runs, so this reflects the player who held the
            // action phase previously.
            bool nextPlayerIsCurrent = ActionCardController._.ActionPlayer == this.PlayerId;

            if (!nextPlayerIsCurrent)
            {
                // A fresh Game copy of the current data becomes LastStadium only when the action
                // player changes; a repeat for the same player keeps the earlier snapshot.
                MainGameScreenManager._.LastStadium = new Game(game.Data);
            }

            MainGameScreenManager._.InteractionAllowed = true;
            ActionCardController._.ActivateActionPhase(this.PlayerId);

            // The AI plays when the game is local and the player is an AI seat, or when AlwaysAI
            // is on and the player is local. The AI is picked by the player's position in
            // PlayerGuidsSorted, so a player at position 2 uses SelectedAI(2).
            if ( (game.IsLocal && game.AiPlayers.Contains(this.PlayerId)) || (AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.AlwaysAI && game.LocalPlayers.Contains(this.PlayerId)))
            {
                MainGameScreenManager._.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));
                int index = game.Data.PlayerGuidsSorted.IndexOf(this.PlayerId);

                AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.SelectedAI(index).AI.DoActionCard(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data, MessageManager.Instance, this.PlayerId, this.CanUseCrazyCramer, this.CanUseCleverChanda);
                // Resolves right after DoActionCard returns; any later AI messages go through
                // MessageManager.
                def.Resolve();
            }

            else if (nextPlayerIsCurrent)
            {
                // Same player again: no hand refresh or call-to-action change is made.
                def.Resolve();
            }
            else
            {
                MainGameScreenManager._.UpdateHUDInfos(false);

                if (this.PlayerId == MainGameScreenManager._.ActiveLocalPlayer)
                {
                    StockMarketInfoController._.Darken(true);
                    // The hand is updated first, then action cards are set up, and the promise
                    // resolves only after both chained promises finish.
                    HandCardController._.UpdateHand().Done(() =>
                    {
                        HandCardController._.SetupActionCards().Done(() =>
                        {
                            // The Chanda panel and selling are offered only if the player owns
                            // Clever Chanda and it has not been triggered yet.
                            if (game.Data.Players[this.PlayerId].Investors.Contains(InvestorType.CleverChanda) && !game.Data.InvestorsTriggered.Contains(InvestorType.CleverChanda))
                            {
                                ChandaController._.Show(true, null);
                                PortfolioController._.ActivateSelling(true, true);
                            }
                            MainGameScreenManager._.SetCallToAction(ScriptLocalization.Get("CTA_action"));
                            def.Resolve();
                            return;
                        });
                        
                    });
                }
                else
                {
                    MainGameScreenManager._.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));
                    def.Resolve();
                }
            }
            // The action marker is shown on every branch, and in the local-player branch before
            // the hand promises complete.
            PlayerInfoController._.ShowActionMarker(this.PlayerId);
        }

        public string MessageAsString()
        {
            return string.Empty;
        }

        private System.Guid PlayerId { get; set; }
        private bool CanUseCrazyCramer { get; set; }
        private bool CanUseCleverChanda { get; set; }

        public Promise<System.Exception> Execute()
        {
            Deferred<System.Exception> def = new Deferred<System.Exception>();

            try
            {
                this.DoExecute(def);
            }
            catch (System.Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }

    }
}
