/*
 * Command that surrenders a game. For a game that is unknown or not local, it sends SurrenderGame
 * to the game hub. Once that succeeds, it archives the game and calls
 * NetHelpers.CheckForOpenGamesWhereItIsMyTurn. In both cases it then asks MessageManager to
 * display the surrender.
 */
using System;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.SXP.Model;
using Promises;
using _GarvoVoSharedScripts.Helpers;

namespace Assets.Scripts.Commands.Requests
{
    public class RequestSurrenderCommand :ICommand
    {
        private readonly Guid surrenderid;
        readonly Guid gameId;
        /// <summary>
        /// Set once in the constructor to carry the game id, and reused for both the surrender and
        /// archive calls.
        /// </summary>
        readonly GuidSignal signal = new GuidSignal();

        public RequestSurrenderCommand( Guid surrenderid, Guid gameid)
        {
            this.surrenderid = surrenderid;
            gameId = gameid;
            signal.Guid = gameid;
        }

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                if (!GameHolderBase<Game, Player, Statistics>.Instance.Games.ContainsKey(gameId) || !GameHolderBase<Game, Player, Statistics>.Instance.Games[gameId].IsLocal)
                {
                    //send to the SXP
                    MessageManager.GameHub.SurrenderGame(signal).Done(()=>
                    {
                        MessageManager.GameHub.ArchiveGame(signal);
                        NetHelpers.CheckForOpenGamesWhereItIsMyTurn(); 
                    });
                    // Resolves right after sending, without waiting for the hub's answer, so the
                    // outcome of SurrenderGame does not reach this promise.
                    def.Resolve();
                }
                else
                {
                    def.Resolve();
                }
                MessageManager.Instance.DisplaySurrender(surrenderid, gameId);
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
