/*
 * Command that applies a surrender to a game the game holder knows. It passes that game's data,
 * the surrendering id and the message manager to GameControllerBridge.Surrender, and any thrown
 * exception rejects the promise.
 */
using System;
using Assets.Scripts.Bridges;
using garvoVo.Logic.SXP.Model;
using Promises;

namespace Assets.Scripts.Commands.Displays
{
    public class DisplaySurrenderCommand :ICommand
    {
        private readonly Guid surrenderid;
        readonly Guid gameId;
        public DisplaySurrenderCommand( Guid surrenderid, Guid gameid)
        {
            this.surrenderid = surrenderid;
            gameId = gameid;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                if (GameHolderBase<Game, Player, Statistics>.Instance.Games.ContainsKey(gameId))
                {
                    GameControllerBridge.Surrender(GameHolderBase<Game, Player, Statistics>.Instance.Games[gameId].Data, surrenderid, MessageManager.Instance);
                }
                // Also resolves when the game id is not held, so a missing game is skipped rather
                // than reported as a failure.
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
