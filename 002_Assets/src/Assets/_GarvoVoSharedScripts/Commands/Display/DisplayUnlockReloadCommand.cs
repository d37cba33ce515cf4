/*
 * Command that finishes reloading the current game. For a game that is not a replay, not a local
 * two-player game and not ended, it stores the given due time for the first awaiting player. It
 * then clears the Reloading flag and runs the display action only when the message queues are
 * empty. With no current game it just resolves.
 */
using System;
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.Model;
using Promises;

namespace Assets._GarvoVoSharedScripts.Commands.Display
{
    public class DisplayUnlockReloadCommand : ICommand
    {
        readonly DateTime dueTime;
        readonly Action displayAction;

        public DisplayUnlockReloadCommand(Action displayAction, DateTime dueTime)
        {
            this.displayAction = displayAction;
            this.dueTime = dueTime;
        }
        public Promise<Exception> Execute()
        {

            var def= new Deferred<Exception>();
            var game = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
            if (game != null)
            {
                if (game.Data.MetaGameInfos.GameType != GameType.Replay
                    && game.Data.MetaGameInfos.GameType != GameType.Local2Players
                    && !game.Data.MetaGameInfos.GameEnded)
                {
                    // Only the first entry of AwaitingInputFromPlayers gets the due time, so that
                    // list must hold at least one id here.
                    game.Data.MetaGameInfos.PlayerDueTimes[game.Data.AwaitingInputFromPlayers[0]] = dueTime;
                }
                MainGameScreenManager.Instance.Reloading = false;
                //only if all messages are processed, display
                if (MessageManager.Instance.AreQueuesEmpty() && displayAction != null)
                {
                    displayAction();
                }
            }
            def.Resolve();
            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
