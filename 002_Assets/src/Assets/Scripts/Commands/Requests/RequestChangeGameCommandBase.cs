/*
 * Base class for commands that refetch one game from the game hub and swap it in. On a reply,
 * Execute lets the subclass adjust the fetched game, stores it in the game holder's entry, reloads
 * it in the menu screen and hides the loading blocker before resolving. If the request fails, it
 * hides the blocker and rejects without an exception.
 */
using System;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.Logic.SXP.Model;
using Promises;
using Assets.Scripts.SXPHubs;

namespace Assets.Scripts.Commands.Requests
{
    public abstract class RequestChangeGameCommandBase :ICommand
    {
        private readonly Guid gameid;

        public RequestChangeGameCommandBase( Guid gameid)
        {
            this.gameid = gameid;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                MainGameScreenManager.Instance.SkipAnimations = false;
                var hub = MessageManager.GameHub;

                // The try block only covers sending the request. The promise settles later,
                // inside the reply or failure callback.
                hub.Game(new GameSignal { GameId = gameid }).Done(reply =>
                {

                    // Runs before the held data is replaced, so the subclass works on the freshly
                    // fetched game.
                    AdditionalGameSetupStep(reply.Game);

                    // The game id must already be a key in Games, because the indexer throws for
                    // an unknown id.
                    GameHolderBase<Game, Player, Statistics>.Instance.Games[gameid].Data = reply.Game;
                    MenuScreenManagerBase<Game, Player, Statistics>.Instance.ReloadGame(GameHolderBase<Game, Player, Statistics>.Instance.Games[gameid].Data);

                    LoadingBlockerManager.Instance.HideBlock();
                    def.Resolve();
                }).Fail(() =>
                {
                    LoadingBlockerManager.Instance.HideBlock();
                    def.Reject();
                });
            }
            catch (Exception ex)
            {
                def.Reject(ex);
            }
            return def.Promise();
        }

        protected abstract void AdditionalGameSetupStep(IBaseGameBase game);

        public string MessageAsString()
        {
            return string.Empty;
        }
    }
}
