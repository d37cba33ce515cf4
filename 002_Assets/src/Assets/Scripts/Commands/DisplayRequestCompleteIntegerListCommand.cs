/*
 * Sends a player's list of integers to the game logic controller as a complete-integer-list
 * request. Screen interaction is stopped beforehand, and success or any exception is reported
 * through the returned promise.
 */
using garvoVo.Logic.SXP.Model;
using Promises;
using System.Collections.Generic;

namespace Assets.Scripts.Commands
{
    public class DisplayRequestCompleteIntegerListCommand : ICommand
    {
        public DisplayRequestCompleteIntegerListCommand(System.Guid playerId, List<int> intergerList)
        {
            this.PlayerId = playerId;
            // Only the list reference is stored, so changes the caller makes to the same list
            // before Execute runs are what the request sees.
            this.IntergerList = intergerList;
        }

        private System.Guid PlayerId { get; set; }
        private List<int> IntergerList { get; set; }

        public Promise<System.Exception> Execute()
        {
            Deferred<System.Exception> def = new Deferred<System.Exception>();

            try
            {
                MainGameScreenManager._.StopInterAction();
                garvoVo.Logic.SXP.Controller.GameLogicController.RequestCompleteIntegerList(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data, this.PlayerId, MessageManager.Instance, this.IntergerList);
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
