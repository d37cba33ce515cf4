/*
 * Sends a player's Clever Chanda request to the game logic controller, along with the stock to
 * upgrade, the stock to discard and the split flag. The request runs against the current game data
 * and reports the outcome through the returned promise rather than by throwing.
 */
using garvoVo.Logic.SXP.Model;
using Promises;

namespace Assets.Scripts.Commands
{
    public class DisplayRequestCleverChandaCommand : ICommand
    {
        public DisplayRequestCleverChandaCommand(System.Guid playerId, StockType stockToUpgrade, StockType stockToDiscard, bool discardFromSplit)
        {
            this.PlayerId = playerId;
            this.StockToUpgrade = stockToUpgrade;
            this.StockToDiscard = stockToDiscard;
            this.DiscardFromSplit = discardFromSplit;
        }

        private System.Guid PlayerId { get; set; }
        private StockType StockToUpgrade { get; set; }
        private StockType StockToDiscard { get; set; }
        private bool DiscardFromSplit { get; set; }

        public Promise<System.Exception> Execute()
        {
            Deferred<System.Exception> def = new Deferred<System.Exception>();

            try
            {
                // Interaction is stopped before the request is sent, so the screen takes no
                // further input while the logic handles it.
                MainGameScreenManager._.StopInterAction();
                garvoVo.Logic.SXP.Controller.GameLogicController.RequestCleverChanda(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data, this.PlayerId, MessageManager.Instance, this.StockToUpgrade, this.StockToDiscard, this.DiscardFromSplit);
                def.Resolve();
            }
            catch (System.Exception e)
            {
                // The promise is already settled when Execute returns; a thrown exception becomes
                // a rejection instead of escaping to the caller.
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
