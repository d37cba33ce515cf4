/*
 * Sends a player's integer-completion request to the game logic controller against the current
 * game data. Interaction is stopped first, and the promise is settled before Execute returns,
 * rejected with any exception raised along the way.
 */
using garvoVo.Logic.SXP.Model;
using Promises;

namespace Assets.Scripts.Commands
{
    public class DisplayRequestCompleteIntegerCommand : ICommand
    {
        /// <summary>
        /// The integer is handed to RequestCompleteInteger unchanged; no range or sign check
        /// happens here.
        /// </summary>
        public DisplayRequestCompleteIntegerCommand(System.Guid playerId, int interger) 
        {
            this.PlayerId = playerId;
            this.Interger = interger;
        }

        private System.Guid PlayerId { get; set; }
        private int Interger { get; set; }

        public Promise<System.Exception> Execute()
        {
            Deferred<System.Exception> def = new Deferred<System.Exception>();

            try
            {
                MainGameScreenManager._.StopInterAction();
                garvoVo.Logic.SXP.Controller.GameLogicController.RequestCompleteInteger(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data, this.PlayerId, MessageManager.Instance, this.Interger);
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
