/*
 * Sends a player's Crazy Cramer request to the game logic controller: the stock to move plus a
 * flag for upward movement. Interaction is halted first, and the result is reported through an
 * already-settled promise.
 */
using garvoVo.Logic.SXP.Model;
using Promises;

namespace Assets.Scripts.Commands
{
    public class DisplayRequestCrazyCramerCommand : ICommand
    {
        public DisplayRequestCrazyCramerCommand(System.Guid playerId, StockType stockToMove, bool moveUp) 
        {
            this.PlayerId = playerId;
            this.StockToMove = stockToMove;
            // MoveUp is passed through as given; the direction is interpreted by the controller,
            // not here.
            this.MoveUp = moveUp;
        }

        private System.Guid PlayerId { get; set; }
        private StockType StockToMove { get; set; }
        private bool MoveUp { get; set; }

        public Promise<System.Exception> Execute()
        {
            Deferred<System.Exception> def = new Deferred<System.Exception>();

            try
            {
                MainGameScreenManager._.StopInterAction();
                garvoVo.Logic.SXP.Controller.GameLogicController.RequestCrazyCramer(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data, this.PlayerId, MessageManager.Instance, this.StockToMove, this.MoveUp);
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
