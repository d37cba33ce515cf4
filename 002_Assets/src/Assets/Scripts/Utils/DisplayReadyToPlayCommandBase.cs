using System;
using Assets.Scripts.Commands;
using Promises;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// The game screen is set up: the game's own command finishes its setup, plays its start
    /// animation and then starts play.
    /// </summary>
    public class DisplayReadyToPlayCommandBase : ICommand
    {
        public Guid gameId { get; set; }

        public DisplayReadyToPlayCommandBase(Guid gameId)
        {
            this.gameId = gameId;
        }

        protected virtual void AdditionalSetup()
        {
        }

        protected virtual Promise StartGameAnimation()
        {
            var def = new Deferred();
            def.Resolve();
            return def.Promise();
        }

        protected virtual Promise StartGame()
        {
            var def = new Deferred();
            def.Resolve();
            return def.Promise();
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                AdditionalSetup();
                StartGameAnimation().Done(() => StartGame().Done(() => def.Resolve()));
            }
            catch (Exception e)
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
