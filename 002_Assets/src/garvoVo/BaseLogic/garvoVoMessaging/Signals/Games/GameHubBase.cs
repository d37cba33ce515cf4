using System;
using Assets._GarvoVoLibs.Net.SignalRHubs;
using BestHTTP.SignalR.Hubs;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using Promises;

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Games
{
    /// <summary>
    /// The client side of a game's hub: the calls every game has (its games, one game, archiving,
    /// surrendering, claiming a win on time, invitations, the queues, chat, statistics and ranking).
    /// Each call names the server method as this method is named, sends its signal and a fresh id
    /// through garvoVoSignalRHubRunner and returns a promise of the reply signal. TGameReply is the
    /// game's answer to Game, TMyGamesReply its answer to MyGames, TAdditionalData the game's own
    /// setup data in the games the server sends as turn steps.
    /// </summary>
    public class GameHubBase<TGameReply, TMyGamesReply, TAdditionalData> : Hub, IGameHubBase
        where TAdditionalData : IAdditionalGameData
    {
        public GameHubBase(string hubName) : base(hubName)
        {
        }

        /// <summary>One game as the server holds it (GameSignal.PlayerId empty: for the connected player).</summary>
        public Promise<TGameReply> Game(GameSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<TGameReply, GameSignal>(this, nameof(Game), signal, Guid.NewGuid(), true, false);
        }

        /// <summary>The player's games as the server holds them.</summary>
        public Promise<TMyGamesReply> MyGames(EmptySignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<TMyGamesReply, EmptySignal>(this, nameof(MyGames), signal, Guid.NewGuid(), true, false);
        }

        /// <summary>The player's games as setup data and turn steps, to be rebuilt on the client.</summary>
        public Promise<MyGamesAsTurnStepsReplySignal<TAdditionalData>> MyGamesAsTurnSteps(EmptySignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<MyGamesAsTurnStepsReplySignal<TAdditionalData>, EmptySignal>(this, nameof(MyGamesAsTurnSteps), signal, Guid.NewGuid(), true, false);
        }

        /// <summary>How many of the player's running games wait for his move (IntegerSignal.Integer).</summary>
        public Promise<IntegerSignal> MyRunningGamesWithMyTurnCount(EmptySignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<IntegerSignal, EmptySignal>(this, nameof(MyRunningGamesWithMyTurnCount), signal, Guid.NewGuid(), true, false);
        }

        /// <summary>Takes an ended game (GuidSignal.Guid) out of the player's list.</summary>
        public Promise<GameCommandReplySignal> ArchiveGame(GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, GuidSignal>(this, nameof(ArchiveGame), signal, Guid.NewGuid(), true, false);
        }

        /// <summary>The player gives up the game GuidSignal.Guid.</summary>
        public Promise<GameCommandReplySignal> SurrenderGame(GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, GuidSignal>(this, nameof(SurrenderGame), signal, Guid.NewGuid(), true, false);
        }

        /// <summary>Claims the win in the game GuidSignal.Guid because another player's turn is overdue.</summary>
        public Promise<GameCommandReplySignal> EndGameBecauseOfDueTime(GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, GuidSignal>(this, nameof(EndGameBecauseOfDueTime), signal, Guid.NewGuid());
        }

        /// <summary>Creates a custom game (the seats in order, the game's setup data) and invites its players; answers its id.</summary>
        public Promise<GuidSignal> CreateCustomGame(CustomGameDescription signal)
        {
            return garvoVoSignalRHubRunner.Execute<GuidSignal, CustomGameDescription>(this, nameof(CreateCustomGame), signal, Guid.NewGuid());
        }

        /// <summary>Accepts or declines the invitation to a custom game.</summary>
        public Promise<GameCommandReplySignal> CustomGameReply(CustomGameReplySignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameCommandReplySignal, CustomGameReplySignal>(this, nameof(CustomGameReply), signal, Guid.NewGuid(), true, false);
        }

        /// <summary>Enters (true) or leaves (false) the fast queue.</summary>
        public Promise<EmptySignal> FastQueue(BoolSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<EmptySignal, BoolSignal>(this, nameof(FastQueue), signal, Guid.NewGuid());
        }

        /// <summary>Enters the ranked queue; the server answers with stream messages when it matched a game.</summary>
        public Promise<EmptySignal> JoinQueue(JoinQueueSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<EmptySignal, JoinQueueSignal>(this, nameof(JoinQueue), signal, Guid.NewGuid(), true, false);
        }

        /// <summary>Sends a chat message to the other players of a game.</summary>
        public Promise<EmptySignal> ChatInGame(ChatInGameSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<EmptySignal, ChatInGameSignal>(this, nameof(ChatInGame), signal, Guid.NewGuid());
        }

        /// <summary>The chat thread of the game GuidSignal.Guid.</summary>
        public Promise<ChatThreadSignal> RequestChatThreadForGame(GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<ChatThreadSignal, GuidSignal>(this, nameof(RequestChatThreadForGame), signal, Guid.NewGuid());
        }

        /// <summary>The statistics in this game of the account GuidSignal.Guid.</summary>
        public Promise<GameStatisticsSignal> Statistics(GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<GameStatisticsSignal, GuidSignal>(this, nameof(Statistics), signal, Guid.NewGuid());
        }

        /// <summary>The rank in this game of the account GuidSignal.Guid.</summary>
        public Promise<RankingSignal> Ranking(GuidSignal signal)
        {
            return garvoVoSignalRHubRunner.Execute<RankingSignal, GuidSignal>(this, nameof(Ranking), signal, Guid.NewGuid());
        }
    }
}
