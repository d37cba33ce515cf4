/*
 * Finishes a player's turn on the interface side. When the AI controls the player, the chosen AI
 * is told to end the turn; otherwise the command resolves with no further action.
 */
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.AI;
using Assets.Scripts.AIBehaveRuntime;
using Promises;

namespace Assets.Scripts.Commands
{
    public class InteractionEndTurnCommand : ICommand
    {
        public InteractionEndTurnCommand(System.Guid playerId)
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
            var game = GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData();

            // The AI is chosen by the player's index in PlayerGuidsSorted, under the same local-AI
            // or AlwaysAI rule as the other interaction commands.
            if ((game.IsLocal && game.AiPlayers.Contains(this.PlayerId)) || (AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.AlwaysAI && game.LocalPlayers.Contains(this.PlayerId)))
            {
                int index = game.Data.PlayerGuidsSorted.IndexOf(this.PlayerId);

                AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.SelectedAI(index).AI.DoEndTurn(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data, MessageManager.Instance, this.PlayerId);
                def.Resolve();
                return;
            }
            // Human players reach this line and resolve at once, with no screen change.
            def.Resolve();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
