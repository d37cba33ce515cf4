using System;
using System.Collections.Generic;
using System.Linq;
using Assets.__garvoVoVNext.Identity.IdentityManager;
using Assets.Scripts.Commands;
using garvoVo.BaseLogic.BaseModel;
using Promises;

namespace garvoVo.Logic.Base.garvoVoMessaging
{
    /// <summary>
    /// Opens a game the holder has as it stands: the game becomes the holder's current game (of
    /// this device or not, as given; an online game's own seat played here), the game's own setup
    /// runs (AdditonalSetup), the menu gives way to the game screen, which is set up for a
    /// reloaded game (MainGameScreenManager.InitGameScreen with Reloading), and the game's own
    /// start animations run (AdditionalStartGameAnimations). It asks no step again; the V2 command
    /// rebuilds the game and reopens the step it waits for.
    /// </summary>
    public abstract class DisplayReloadGameCommandBase<TGame, TPlayer, TStats> : ICommand
        where TGame : IBaseGame<TGame, TPlayer, TStats>
        where TPlayer : IBasePlayer<TPlayer, TStats>
        where TStats : IGameStatistics
    {
        protected DisplayReloadGameCommandBase(TGame game, bool isLocal)
        {
            this.game = game;
            IsLocal = isLocal;
        }

        public TGame game { get; set; }

        public bool IsLocal { get; private set; }

        protected abstract void AdditonalSetup();

        protected abstract Promise AdditionalStartGameAnimations();

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var data = ReloadedGames.Hold<TGame, TPlayer, TStats>(game, IsLocal);
                AdditonalSetup();
                ReloadedGames.OpenScreen<TGame, TPlayer, TStats>(data, () => AdditionalStartGameAnimations(), () =>
                {
                    MainGameScreenManager.Instance.Reloading = false;
                    def.Resolve();
                }, e => def.Reject(e));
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

    /// <summary>
    /// What the reload commands share: putting the game into the holder as the current game, and
    /// opening the game screen for it.
    /// </summary>
    internal static class ReloadedGames
    {
        /// <summary>
        /// The holder's entry of the game, with the game as given: local or not as given; for an
        /// online game without local seats, the signed-in player's seat is the local one.
        /// </summary>
        internal static GameData<TGame, TPlayer, TStats> Hold<TGame, TPlayer, TStats>(TGame game, bool isLocal)
            where TGame : IBaseGame<TGame, TPlayer, TStats>
            where TPlayer : IBasePlayer<TPlayer, TStats>
            where TStats : IGameStatistics
        {
            var holder = GameHolderBase<TGame, TPlayer, TStats>.Instance;
            GameData<TGame, TPlayer, TStats> data;
            if (!holder.Games.TryGetValue(game.Id, out data) || data == null)
            {
                data = new GameData<TGame, TPlayer, TStats>();
                holder.Games[game.Id] = data;
            }
            data.Data = game;
            data.IsLocal = isLocal;
            if (data.LocalPlayers == null)
                data.LocalPlayers = new List<Guid>();
            if (data.AiPlayers == null)
                data.AiPlayers = new List<Guid>();
            if (!isLocal && data.LocalPlayers.Count == 0)
            {
                var identity = zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance;
                var myId = identity != null ? identity.garvoVoId : Guid.Empty;
                if (myId != Guid.Empty && game.Players != null && game.Players.ContainsKey(myId))
                    data.LocalPlayers.Add(myId);
            }
            holder.CurrentGameGuid = game.Id;
            return data;
        }

        /// <summary>The seat of a player: its place in the game's seat list, else in its players.</summary>
        internal static int SeatIndex<TGame, TPlayer, TStats>(TGame game, Guid playerId)
            where TGame : IBaseGame<TGame, TPlayer, TStats>
            where TPlayer : IBasePlayer<TPlayer, TStats>
            where TStats : IGameStatistics
        {
            var additional = game.NetworkGameInfos != null ? game.NetworkGameInfos.AdditionalGameData : null;
            if (additional != null && additional.SortedPlayerNamePairs != null)
            {
                var seat = additional.SortedPlayerNamePairs.FindIndex(pair => pair.Id == playerId);
                if (seat >= 0)
                    return seat;
            }
            return game.Players.Keys.ToList().IndexOf(playerId);
        }

        /// <summary>
        /// Hides the menu, shows the game screen set up for the reloaded game (Reloading set), then
        /// runs the start animations and the rest; a failure rejects.
        /// </summary>
        internal static void OpenScreen<TGame, TPlayer, TStats>(GameData<TGame, TPlayer, TStats> data, Func<Promise> animations, Action then, Action<Exception> failed)
            where TGame : IBaseGame<TGame, TPlayer, TStats>
            where TPlayer : IBasePlayer<TPlayer, TStats>
            where TStats : IGameStatistics
        {
            var screen = Assets.Scripts.Utils.DisplayReadyToPlayCommandBase.ShowScreen<TGame, TPlayer, TStats>();
            screen.Reloading = true;
            screen.InitGameScreen(true, false, data.Data.Id).Done(() =>
            {
                try
                {
                    animations().Done(() =>
                    {
                        try
                        {
                            then();
                        }
                        catch (Exception e)
                        {
                            failed(e);
                        }
                    });
                }
                catch (Exception e)
                {
                    failed(e);
                }
            });
        }
    }
}
