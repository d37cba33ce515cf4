/*
 * Command that returns from a game to the menu. It turns animation skipping off, hides the loading
 * blocker, then ends the game on MainGameScreenManager with toRunning passed through. The promise
 * settles synchronously and is rejected with any thrown exception.
 */
using System;
using Promises;

namespace Assets.Scripts.Commands
{
    public class RequestBackToMenuCommand : ICommand
    {
        readonly bool toRunning;

        public RequestBackToMenuCommand(bool toRunning)
        {
            this.toRunning = toRunning;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                MainGameScreenManager.Instance.SkipAnimations = false;
                LoadingBlockerManager.Instance.HideBlock();
                MainGameScreenManager.Instance.EndGame(toRunning);
                def.Resolve();
            }
            catch (Exception ex)
            {
                def.Reject(ex);

            }
            return def.Promise();
        }

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
