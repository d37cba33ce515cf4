using System;
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseModel;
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

        /// <summary>Hides the menu and shows the game screen.</summary>
        public static MainGameScreenManager ShowScreen<TGame, TPlayer, TStats>()
            where TGame : IBaseGame<TGame, TPlayer, TStats>
            where TPlayer : IBasePlayer<TPlayer, TStats>
            where TStats : IGameStatistics
        {
            var menu = MenuScreenManagerBase<TGame, TPlayer, TStats>.Instance;
            if (menu != null)
                menu.gameObject.SetActive(false);
            MainGameScreenManager.Instance.gameObject.SetActive(true);
            return MainGameScreenManager.Instance;
        }

        /// <summary>
        /// Opens the game screen set up for the held game, then queues this command for it and
        /// calls opened.
        /// </summary>
        public static void OpenScreen<TGame, TPlayer, TStats>(Guid gameId, Action opened)
            where TGame : IBaseGame<TGame, TPlayer, TStats>
            where TPlayer : IBasePlayer<TPlayer, TStats>
            where TStats : IGameStatistics
        {
            ShowScreen<TGame, TPlayer, TStats>().InitGameScreen(false, false, gameId).Done(() =>
            {
                MessageManager.Instance.TryDisplay(new DisplayReadyToPlayCommand(gameId));
                opened();
            });
        }

        /// <summary>A step that has nothing to wait for.</summary>
        public static Promise Resolved()
        {
            var def = new Deferred();
            def.Resolve();
            return def.Promise();
        }

        protected virtual void AdditionalSetup()
        {
        }

        protected virtual Promise StartGameAnimation()
        {
            return Resolved();
        }

        protected virtual Promise StartGame()
        {
            return Resolved();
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
