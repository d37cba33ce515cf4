/*
 * Declares the operations a game's rules supply to the shared server code, as abstract members
 * only. The class holds no state and fixes no call order. Its three type parameters are
 * constrained so that the game, player and statistics types a subclass names match one another.
 * This lets the typed members take and return the concrete game, while the others work through
 * IBaseGameBase.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.AI;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.MatchMaking;
using garvoVo.BaseLogic.Tools;

namespace garvoVo.BaseLogic
{
    /// <summary>
    /// What each game's logic offers the base: creating, starting, reloading and driving a game
    /// on the server, and its AI.
    /// </summary>
    public abstract class GameLogicControllerBase<TGame, TPlayer, TStats>
        where TGame : IBaseGame<TGame, TPlayer, TStats>
        where TPlayer : IBasePlayer<TPlayer, TStats>
        where TStats : IGameStatistics
    {
        /// <summary>
        /// Builds the concrete game from a full description; the overload below builds from setup
        /// data alone and returns only the rule-independent view.
        /// </summary>
        public abstract TGame CreateNewGame(CustomGameDescription gd);

        public abstract IBaseGameBase CreateNewGame(IAdditionalGameData additionalGameData);

        public abstract void StartGame(TGame game, IMessageManagerBase messageManager);

        public abstract IAdditionalGameData GetAdditionalGameData(TGame game);

        public abstract Dictionary<Guid, int> GetCurrentGamePosition(TGame game);

        /// <summary>
        /// TMessageManager is unconstrained here and in the other generic members, so
        /// implementations receive the manager as an opaque generic value.
        /// </summary>
        public abstract void SetCasualAIPlayers<TMessageManager>(TGame game, List<Guid> Ais, TMessageManager mm);

        public abstract void RunServerAI<TMessageManager>(TGame game, TMessageManager mm, IBaseAi ai);

        public abstract IBaseAi CreateServerAI(TGame game);

        public abstract ServerMessageManagerBase CreateServerMessageManagerImpl(IBaseGameBase game, List<Guid> receivers);

        public abstract IReloadMessageManager CreateReloadMessageManager(IBaseGameBase game);

        public abstract IMessageManagerBase CreateDummyMessageManager();

        public abstract IBaseGameBase CreateNewGameForReloadByTurnSteps(IBaseGameBase original);

        public abstract void PostReloadByTurnStepsAction(IBaseGameBase original, IBaseGameBase newgame);

        /// <summary>
        /// Answers both the created game and its setup data as one key-value pair, built from the
        /// queued requests.
        /// </summary>
        public abstract KeyValuePair<IBaseGameBase, IAdditionalGameData> CreateRankedGame(List<MatchMakingQueueRequest> requests, IAdditionalGameData additionalGameData);

        /// <summary>
        /// Validation gets the creator id and a list of strings alongside the submitted data and
        /// returns setup data; the finalizing member below also receives the created game.
        /// </summary>
        public abstract IAdditionalGameData ValidateAndPopulateAdditionalDataForCustomGame(Guid descCreator, IAdditionalGameData descAdditionalGameData, List<string> durableiaps);

        public abstract IAdditionalGameData FinalizeAdditionalDataForCustomGame(IBaseGameBase game, IAdditionalGameData descAdditionalGameData);

        public abstract void SurrenderExecuteOnServer(IBaseGameBase game, Guid surrenderid, ServerMessageManagerBase serverMessageManager);

        public abstract void InteractWithGameBecauseOfDueTimeExecuteOnServer(IBaseGameBase game, Guid callingPlayer, ServerMessageManagerBase serverMessageManager);

        public abstract void IAITakeOver(IBaseGameBase game, Guid userId, IMessageManagerBase mm);

        public abstract TypeSwitch CreateServerEndTurnTypeSwitch<TMessageManager>(TGame game, Guid garvoVoAccountId, TMessageManager msgman);

        public abstract void ServerEndTurn<TMessageManager>(TGame game, Guid playerId, TMessageManager messageManager);
    }
}
