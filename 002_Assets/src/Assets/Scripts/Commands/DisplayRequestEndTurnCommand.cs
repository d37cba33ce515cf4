/*
 * Stops screen interaction and sends an end-turn request for the given player to the game logic
 * controller. The returned promise resolves on success or is rejected with any exception thrown.
 */
using garvoVo.Logic.SXP.Model;
using Promises;

namespace Assets.Scripts.Commands
{
    public class DisplayRequestEndTurnCommand : ICommand
    {
        public DisplayRequestEndTurnCommand(System.Guid playerId)
        {
            this.PlayerId = playerId;
        }

        private System.Guid PlayerId { get; set; }

        public Promise<System.Exception> Execute()
        {
            Deferred<System.Exception> def = new Deferred<System.Exception>();

            try
            {
                // Interaction is stopped before the request so no further input reaches the screen
                // during turn end.
                MainGameScreenManager._.StopInterAction();
                garvoVo.Logic.SXP.Controller.GameLogicController.RequestEndTurn(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data, this.PlayerId, MessageManager.Instance);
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
