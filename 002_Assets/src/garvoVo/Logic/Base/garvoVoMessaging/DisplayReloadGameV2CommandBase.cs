using System;
using System.Collections.Generic;
using Assets._GarvoVoSharedScripts.MessageManagerNamespace;
using Assets.Scripts.Commands;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseModel;
using Promises;

namespace garvoVo.Logic.Base.garvoVoMessaging
{
    /// <summary>
    /// Opens a game the holder has and reopens the step it waits for. A game with setup data
    /// (NetworkGameInfos.AdditionalGameData: an online game, or a downloaded one) is rebuilt: a
    /// fresh game from that data (CreateGameFromAddtionalData), started without display
    /// (StartGame), every recorded action of its turn steps replayed (HandleReloadMessageManagerMessage,
    /// through ReloadMessageManager), and it keeps the held game's kind, turn steps and due times.
    /// A game of this device without setup data is shown as it stands. The game becomes the
    /// holder's current game (an online game's own seat played here), the game's own setup runs
    /// (AdditonalSetup, before the replay, so its history starts empty), the AI seats played here
    /// get their AI (InitAI with the seat), the menu gives way to the game screen set up for a
    /// reloaded game (InitGameScreen with Reloading), the start animations run, and then an ended
    /// game shows its end (DisplayEndGame), a running one its pending step (DisplayReloadedGame).
    /// </summary>
    public abstract class DisplayReloadGameV2CommandBase<TGame, TPlayer, TStats> : ICommand
        where TGame : IBaseGame<TGame, TPlayer, TStats>
        where TPlayer : IBasePlayer<TPlayer, TStats>
        where TStats : IGameStatistics
    {
        protected DisplayReloadGameV2CommandBase(TGame game, bool isLocal)
        {
            this.game = game;
            IsLocal = isLocal;
        }

        /// <summary>The game shown: the held one, replaced by the rebuilt one.</summary>
        public TGame game { get; set; }

        public bool IsLocal { get; private set; }

        /// <summary>The message manager the recorded actions are replayed through (the game's command creates it).</summary>
        public ReloadMessageManagerBase<TGame> ReloadMessageManager { get; set; }

        protected abstract void AdditonalSetup();

        protected abstract Promise AdditionalStartGameAnimations();

        /// <summary>A fresh game from the held game's setup data.</summary>
        protected abstract TGame CreateGameFromAddtionalData(TGame game);

        /// <summary>Starts the rebuilt game without showing it.</summary>
        protected abstract void StartGame(TGame game);

        /// <summary>Replays one recorded action onto game.</summary>
        protected abstract void HandleReloadMessageManagerMessage(garvoVoMessageBase action);

        /// <summary>Gives the AI seat (its index among the seats) its AI for game.</summary>
        protected abstract void InitAI(int index);

        /// <summary>Shows the step the running game waits for.</summary>
        protected abstract void DisplayReloadedGame();

        /// <summary>Shows the end of the ended game.</summary>
        protected abstract void DisplayEndGame();

        public Promise<Exception> Execute()
        {
            var def = new Deferred<Exception>();
            try
            {
                var held = game;
                var data = ReloadedGames.Hold<TGame, TPlayer, TStats>(held, IsLocal);
                AdditonalSetup();

                if (held.NetworkGameInfos != null && held.NetworkGameInfos.AdditionalGameData != null)
                {
                    game = Rebuild(held);
                    data.Data = game;
                }

                foreach (var aiPlayer in data.AiPlayers)
                {
                    var seat = ReloadedGames.SeatIndex<TGame, TPlayer, TStats>(game, aiPlayer);
                    if (seat >= 0)
                        InitAI(seat);
                }

                ReloadedGames.OpenScreen<TGame, TPlayer, TStats>(data, () => AdditionalStartGameAnimations(), () =>
                {
                    if (game.MetaGameInfos.GameEnded)
                        DisplayEndGame();
                    else
                        DisplayReloadedGame();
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

        /// <summary>
        /// The held game rebuilt from its setup data and recorded actions; it keeps the held
        /// game's kind, setup data, turn steps and (where the held game has them) due times.
        /// </summary>
        private TGame Rebuild(TGame held)
        {
            var recorded = held.TurnSteps != null ? new List<TurnStep>(held.TurnSteps) : new List<TurnStep>();
            var rebuilt = CreateGameFromAddtionalData(held);
            if (rebuilt.NetworkGameInfos == null)
                rebuilt.NetworkGameInfos = new NetworkGameInfos(held.NetworkGameInfos);
            else if (rebuilt.NetworkGameInfos.AdditionalGameData == null)
                rebuilt.NetworkGameInfos.AdditionalGameData = held.NetworkGameInfos.AdditionalGameData;

            game = rebuilt;
            ReloadMessageManager = null;
            StartGame(rebuilt);
            foreach (var step in recorded)
            {
                if (step == null || step.Actions == null)
                    continue;
                foreach (var action in step.Actions)
                    HandleReloadMessageManagerMessage(action);
            }

            if (recorded.Count > 0)
                rebuilt.TurnSteps = recorded;
            rebuilt.MetaGameInfos.GameType = held.MetaGameInfos.GameType;
            if (held.MetaGameInfos.PlayerDueTimes != null)
                rebuilt.MetaGameInfos.PlayerDueTimes = new Dictionary<Guid, DateTime>(held.MetaGameInfos.PlayerDueTimes);
            if (held.MetaGameInfos.NextTurnDueTime != default(DateTime))
                rebuilt.MetaGameInfos.NextTurnDueTime = held.MetaGameInfos.NextTurnDueTime;
            return rebuilt;
        }
    }
}
