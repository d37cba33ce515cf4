/*
 * Starts the Dividend Deborah step for a player inside the action phase. The logic mirrors the
 * action-card command: the snapshot is stored only on a player change, the AI acts through
 * DoDividendDeborah, and a repeat for the current player resolves at once. The active local player
 * gets a refreshed hand with its action cards; anyone else sees a waiting prompt.
 */
using Promises;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.AI;
using Assets.Scripts.AIBehaveRuntime;
using I2.Loc;

namespace Assets.Scripts.Commands
{
    public class InteractionDividendDeborahCommand : ICommand
    {
        public InteractionDividendDeborahCommand(System.Guid playerId) 
        {
            this.PlayerId = playerId;
        }

        private System.Guid PlayerId { get; set; }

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


        private void DoExecute(Deferred<System.Exception> def)
        {
            var data = GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData();
            MainGameScreenManager._.InteractionAllowed = true;

            // Read before ActivateActionPhase changes ActionPlayer, so true means this player
            // already held the phase.
            bool nextPlayerIsCurrent = ActionCardController._.ActionPlayer == this.PlayerId;

            if (!nextPlayerIsCurrent)
            {
                // LastStadium keeps its earlier snapshot when the same player is asked again.
                MainGameScreenManager._.LastStadium = new Game(data.Data);
            }

            ActionCardController._.ActivateActionPhase(this.PlayerId);

            // The AI check comes before the repeat check, so an AI player acts even when it is
            // already the action player.
            if ((data.IsLocal && data.AiPlayers.Contains(this.PlayerId)) || (AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.AlwaysAI && data.LocalPlayers.Contains(this.PlayerId)))
            {
                MainGameScreenManager._.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));
                int index = data.Data.PlayerGuidsSorted.IndexOf(this.PlayerId);

                AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.SelectedAI(index).AI.DoDividendDeborah(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data, MessageManager.Instance, this.PlayerId);
                def.Resolve();
                return;
            }

            // A human repeat for the same player returns without touching the HUD or hand.
            if (nextPlayerIsCurrent)
            {
                def.Resolve();
                return;
            }

            MainGameScreenManager._.UpdateHUDInfos(false);

            if (this.PlayerId == MainGameScreenManager._.ActiveLocalPlayer)
            {
                StockMarketInfoController._.Darken(true);
                // The promise resolves only after the hand update and action-card setup have both
                // completed.
                HandCardController._.UpdateHand().Done(() =>
                {
                    HandCardController._.SetupActionCards().Done(() =>
                    {
                        MainGameScreenManager._.SetCallToAction(ScriptLocalization.Get("CTA_deborah"));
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

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
