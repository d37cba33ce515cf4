/*
 * Sends a player's May Know Martha request, naming a target player and an index, to the game logic
 * controller against the current game data. Input is halted first, and the outcome is reported
 * through the returned promise.
 */
using garvoVo.Logic.SXP.Model;
using Promises;

namespace Assets.Scripts.Commands
{
    public class DisplayRequestMayKnowMarthaCommand : ICommand
    {
        /// <summary>
        /// targetIndex is forwarded unchanged; this command does no bounds check against the target
        /// player's data.
        /// </summary>
        public DisplayRequestMayKnowMarthaCommand(System.Guid playerId, System.Guid targetPlayer, int targetIndex) 
        {
            this.PlayerId = playerId;
            this.TargetPlayer = targetPlayer;
            this.TargetIndex = targetIndex;
        }

        private System.Guid PlayerId { get; set; }
        private System.Guid TargetPlayer { get; set; }
        private int TargetIndex { get; set; }

        public Promise<System.Exception> Execute()
        {
            Deferred<System.Exception> def = new Deferred<System.Exception>();

            try
            {
                MainGameScreenManager._.StopInterAction();
                garvoVo.Logic.SXP.Controller.GameLogicController.RequestMayKnowMartha(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data, this.PlayerId, MessageManager.Instance, this.TargetPlayer, this.TargetIndex);
                def.Resolve();
            }
            catch (System.Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
