// Stand-in for the game server's SXP game hub (garvoVoGameSXPHub, the calls of the client's GameHubBase and
// garvoVoGameSXPHub): the player's games (whole, or as setup data and turn steps), the count of games waiting for
// him, moves and the end of a turn, archiving, surrender, claiming an overdue turn, creating and answering invitations, the ranked
// and fast queues, in-game chat, statistics and rank.
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using garvoVo.Logic.SXP.Messages.Signals;
using garvoVo.Logic.SXP.Model;
using SxpStatistics = garvoVo.Logic.SXP.Model.Statistics;

namespace ServerStub
{
    public sealed partial class GameServerStub
    {
        private void RegisterGameHub()
        {
            const string hub = GameHubName;

            // One game as the server holds it: for its players, and once ended for anyone (replays).
            On(hub, "Game", call =>
            {
                var signal = call.Signal<GameSignal>();
                var sg = RequireGame(signal.GameId);
                bool player = sg.Humans.Contains(call.Caller) && !sg.PendingInvitees.Contains(call.Caller);
                if (!player && !sg.Ended)
                    throw new HubRefusal(sg.PendingInvitees.Contains(call.Caller)
                        ? "The invitation to game " + signal.GameId + " has not been accepted"
                        : "Not a player of game " + signal.GameId);
                sg.Game.NetworkGameInfos.AdditionalGameData = RebuildData(sg);
                return new GameReplySignal<Game> { Game = sg.Game };
            });

            // The caller's games that are still on his list: running ones and ended ones not archived.
            On(hub, "MyGames", call =>
            {
                var listed = ListedGames(call.Caller, call.Prefix);
                foreach (var sg in listed)
                    sg.Game.NetworkGameInfos.AdditionalGameData = RebuildData(sg);
                return new MyGamesReplySignal<Game> { Games = listed.Select(sg => sg.Game).ToList() };
            });

            On(hub, "MyGamesAsTurnSteps", call =>
            {
                var reply = new MyGamesAsTurnStepsReplySignal<SXPAdditionalData> { ServerTime = Clock(), UserId = call.Caller };
                foreach (var sg in ListedGames(call.Caller, call.Prefix))
                {
                    var entry = new GameAsTurnSteps<SXPAdditionalData>
                    {
                        GameId = sg.Id,
                        AdditionalGameData = RebuildData(sg),
                        TurnSteps = sg.Game.TurnSteps
                    };
                    if (sg.Ended)
                        reply.UnarchivedEndedGames.Add(entry);
                    else if (sg.PlaysOwnSeat(call.Caller))
                        reply.Games.Add(entry);
                    else
                        reply.GamesWithPlayerIsAi.Add(entry);
                }
                return reply;
            });

            On(hub, "MyRunningGamesWithMyTurnCount", call =>
            {
                return new IntegerSignal(ListedGames(call.Caller, call.Prefix).Count(sg => sg.PlaysOwnSeat(call.Caller) && IsTurnOf(sg, call.Caller)));
            });

            On(hub, "ArchiveGame", call =>
            {
                var signal = call.Signal<GuidSignal>();
                var sg = RequireGame(signal.Guid);
                if (!sg.Humans.Contains(call.Caller))
                    throw new HubRefusal("Not a player of game " + signal.Guid);
                if (!sg.Ended && sg.PlaysOwnSeat(call.Caller))
                    throw new HubRefusal("Game " + signal.Guid + " is still running");
                sg.ArchivedBy.Add(call.Caller);
                return new GameCommandReplySignal();
            });

            On(hub, "SurrenderGame", call =>
            {
                SurrenderGame(call, call.Signal<GuidSignal>().Guid);
                return new GameCommandReplySignal();
            });

            On(hub, "EndGameBecauseOfDueTime", call =>
            {
                ClaimOverdueTurn(call, call.Signal<GuidSignal>().Guid);
                return new GameCommandReplySignal();
            });

            // A custom game from the client's new-game screen, seated in its order: the seats of accounts are invited, the others are AI seats.
            On(hub, "CreateCustomGame", call =>
            {
                var description = call.Signal<CustomGameDescription>();
                var seats = description.SortedPlayerNamePairs.Select(s => State(s.Id) != null ? s.Id : Guid.Empty);
                return new GuidSignal(CreateCustomGame(call.Caller, seats, description.AdditionalGameData as SXPAdditionalData,
                    description.TurnTimeInMinutes, call.Prefix));
            });

            On(hub, "CustomGameReply", call =>
            {
                var signal = call.Signal<CustomGameReplySignal>();
                AnswerInvitation(call, signal.GameId, signal.Accept);
                return new GameCommandReplySignal();
            });

            On(hub, "FastQueue", call =>
            {
                FastQueue(call, call.Signal<BoolSignal>().Value);
                return new EmptySignal();
            });

            On(hub, "JoinQueue", call =>
            {
                JoinRankedQueue(call, call.Signal<JoinQueueSignal>().GameRequestCount);
                return new EmptySignal();
            });

            // A chat line to the game's thread; the sender is the caller, the time the server's.
            On(hub, "ChatInGame", call =>
            {
                var signal = call.Signal<ChatInGameSignal>();
                var sg = RequirePlayedGame(signal.GameId, call.Caller);
                var text = signal.ChatThreadMessage == null ? null : signal.ChatThreadMessage.Message;
                if (string.IsNullOrEmpty(text))
                    throw new HubRefusal("An empty chat message");
                sg.Chat.ChatMessages.Add(new ChatThreadMessage
                {
                    ChatThreadId = sg.Chat.ChatThreadId,
                    Sender = call.Caller,
                    Message = text,
                    TimeUTC = Clock()
                });
                return new EmptySignal();
            });

            On(hub, "RequestChatThreadForGame", call =>
            {
                var sg = RequirePlayedGame(call.Signal<GuidSignal>().Guid, call.Caller);
                return new ChatThreadSignal { ChatThread = sg.Chat };
            });

            // The statistics of an account (Guid.Empty: the caller) in this game; an AI seat has none.
            On(hub, "Statistics", call =>
            {
                var id = call.Signal<GuidSignal>().Guid;
                if (id == Guid.Empty)
                    id = call.Caller;
                var state = State(id);
                if (state == null)
                {
                    if (FindSeat(id) == null)
                        throw new HubRefusal("Unknown account " + id);
                    return new GameStatisticsSignal { GameStatistics = new SxpStatistics() };
                }
                return new GameStatisticsSignal { GameStatistics = state.StatisticsFor(call.Prefix, StartElo) };
            });

            On(hub, "Ranking", call =>
            {
                var id = call.Signal<GuidSignal>().Guid;
                if (id == Guid.Empty)
                    id = call.Caller;
                if (State(id) == null && FindSeat(id) == null)
                    throw new HubRefusal("Unknown account " + id);
                return new RankingSignal { RankingInfo = new RankingInfo { MyRankName = RankName(id, call.Prefix) } };
            });

            // The end of the caller's turn with the moves he made in it, in order.
            On(hub, "EndTurn", call =>
            {
                var signal = call.Signal<EndTurnSignal>();
                PlayMoves(call, signal.GameId, signal.Signals, true);
                return new GameCommandReplySignal();
            });

            // Single moves, applied at once (the client sends them with EndTurn; the hub offers them too).
            On(hub, "RequestCleverChanda", call => Move(call, call.Signal<RequestCleverChandaSignal>()));
            On(hub, "RequestCompleteInteger", call => Move(call, call.Signal<RequestCompleteIntegerSignal>()));
            On(hub, "RequestCompleteIntegerList", call => Move(call, call.Signal<RequestCompleteIntegerListSignal>()));
            On(hub, "RequestCrazyCramer", call => Move(call, call.Signal<RequestCrazyCramerSignal>()));
            On(hub, "RequestMayKnowMartha", call => Move(call, call.Signal<RequestMayKnowMarthaSignal>()));
        }

        private GameCommandReplySignal Move(HubCall call, IddNetSignal move)
        {
            PlayMoves(call, MoveGameId(move), new List<IddNetSignal> { move }, false);
            return new GameCommandReplySignal();
        }

        /// <summary>The account's games of the prefix on its list: accepted, and running or not archived.</summary>
        private List<ServerGame> ListedGames(Guid accountId, string prefix)
        {
            return games.Values
                .Where(sg => sg.Prefix == prefix && sg.Humans.Contains(accountId) && !sg.PendingInvitees.Contains(accountId) &&
                             !(sg.Ended && sg.ArchivedBy.Contains(accountId)))
                .OrderBy(sg => sg.CreatedUtc)
                .ToList();
        }

        /// <summary>The seat of an AI (or any player) in some game, by its id.</summary>
        private garvoVo.BaseLogic.BaseModel.PlayerIdNamePic FindSeat(Guid id)
        {
            foreach (var sg in games.Values)
            {
                var seat = sg.Seats.FirstOrDefault(s => s.Id == id);
                if (seat != null)
                    return seat;
            }
            return null;
        }
    }
}
