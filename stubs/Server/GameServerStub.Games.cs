// Stand-in for the game server's game driver, with the rules library's server hooks:
// a game is made with GameLogicController.CreateNewGame(CustomGameDescription), its NetworkGameInfos get the
// SXPAdditionalData (options, seed, seats, type, turn length) and it is started with StartGame. A player's batch of
// moves (EndTurn, or a single Request*) goes through CreateServerEndTurnTypeSwitch (record-only manager), then
// ServerEndTurn; the recorded Request*Messages become a TurnStep of the game and are streamed to the other players'
// clients. AI seats (casual AIs from the start, players taken over on time-out) move through CreateServerAI +
// RunServerAI, and DoEndTurn for their end of turn, with an apply-then-record manager; each AI turn is a
// TurnStep streamed to every player. A batch that the rules refuse leaves the game as it was. Surrender, AI
// take-over on a claimed time-out, custom games with invitations, the ranked queue and the fast queue live here
// too, and the statistics, ELO and ranks are written when a game ends.
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.BaseLogic.garvoVoMessaging.Messages;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.Tools;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Messages.Signals;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Actions;

namespace ServerStub
{
    public sealed partial class GameServerStub
    {
        private sealed class QueueEntry
        {
            public Guid AccountId;
            public string Prefix;
            public int Count;
            public long Order;
        }

        private readonly List<QueueEntry> rankedQueue = new List<QueueEntry>();
        private readonly List<QueueEntry> fastQueue = new List<QueueEntry>();
        private long queueOrder;

        /// <summary>Names of the server's AI seats (with " (AI)" added).</summary>
        public string[] AINames { get; set; } = { "Ada", "Ben", "Cleo", "Dan", "Eve" };

        /// <summary>Players per game made by the ranked queue (2 to 5).</summary>
        public int RankedPlayersPerGame { get; set; } = 2;

        /// <summary>Players per game made by the fast queue (2 to 5).</summary>
        public int FastQueuePlayersPerGame { get; set; } = 2;

        public int RankedTurnTimeInMinutes { get; set; } = 24 * 60;

        public int FastQueueTurnTimeInMinutes { get; set; } = 10;

        public int CustomTurnTimeInMinutes { get; set; } = 24 * 60;

        /// <summary>The rule options of ranked games (its seed is ignored).</summary>
        public SXPAdditionalData RankedOptions { get; set; } = new SXPAdditionalData();

        /// <summary>The rule options of fast-queue games (its seed is ignored).</summary>
        public SXPAdditionalData FastQueueOptions { get; set; } = new SXPAdditionalData();

        /// <summary>The game (null if unknown).</summary>
        public ServerGame FindGame(Guid gameId)
        {
            lock (sync)
            {
                ServerGame game;
                return games.TryGetValue(gameId, out game) ? game : null;
            }
        }

        /// <summary>Every game the server holds.</summary>
        public IList<ServerGame> Games
        {
            get
            {
                lock (sync)
                    return games.Values.ToList();
            }
        }

        /// <summary>
        /// Creates a custom game (GameType.OnlinePrivate) seated as seatIds lists it, Guid.Empty for a seat of the
        /// server's AI, each account once: the creator first unless listed, the invited accounts (friends of the
        /// creator unless friendsOnly is false). Each invitee
        /// gets a NotifyCustomTwoPlayerGameCreated in the notifications thread and as a stream message, and plays
        /// once he accepted (CustomGameReply). The client asks for one with the game hub's CreateCustomGame; a host
        /// or a test may create it here. options: rule switches (its RandomSeed, when not 0, seeds the game).
        /// </summary>
        public Guid CreateCustomGame(Guid creatorId, IEnumerable<Guid> seatIds, SXPAdditionalData options = null,
                                     int turnTimeInMinutes = 0, string prefix = "sxp", bool friendsOnly = true)
        {
            return Change(outbox =>
            {
                var creator = RequireState(creatorId);
                var listed = (seatIds ?? Enumerable.Empty<Guid>()).ToList();
                if (!listed.Contains(creatorId))
                    listed.Insert(0, creatorId);
                var order = listed.Where((id, i) => id == Guid.Empty || listed.IndexOf(id) == i).ToList();
                var invited = order.Where(id => id != creatorId && id != Guid.Empty).ToList();
                foreach (var id in invited)
                {
                    RequireState(id);
                    FriendLink link;
                    if (friendsOnly && (!creator.Friends.TryGetValue(id, out link) || !link.AcceptedSelf || !link.AcceptedOther))
                        throw new HubRefusal(Describe(id) + " is not a friend of " + Describe(creatorId));
                }
                var seats = new List<PlayerIdNamePic>();
                var ais = new List<Guid>();
                foreach (var id in order)
                {
                    seats.Add(id == Guid.Empty ? AiSeat(ais.Count) : Seat(id));
                    if (id == Guid.Empty)
                        ais.Add(seats.Last().Id);
                }
                var sg = CreateGame(prefix, GameOrigin.Custom, seats, ais, options,
                    turnTimeInMinutes > 0 ? turnTimeInMinutes : CustomTurnTimeInMinutes, outbox);
                sg.CreatorId = creatorId;
                var creatorAccount = signIn.FindAccount(creatorId);
                foreach (var id in invited)
                {
                    sg.PendingInvitees.Add(id);
                    var notification = new NotifyCustomTwoPlayerGameCreated
                    {
                        GamePrefix = prefix,
                        GameId = sg.Id,
                        MessageID = Guid.NewGuid(),
                        CreatorID = creatorId,
                        CreatorName = creatorAccount.DisplayName,
                        CreatorPicture = creatorAccount.ProfilePicUrl,
                        PlayerIdNamePics = ServerJson.Clone(seats),
                        AdditionalGameData = RebuildData(sg)
                    };
                    RequireState(id).Notifications.Add(new ChatThreadMessage
                    {
                        ChatThreadId = NotificationsThreadId(id),
                        Sender = creatorId,
                        Message = notification.MessageAsText(),
                        TimeUTC = Clock(),
                        Notification = notification
                    });
                    Push(id, notification, outbox);
                }
                Note("custom game " + sg.Id + " created by " + Describe(creatorId) + " for " + seats.Count + " seats");
                return sg.Id;
            });
        }

        /// <summary>The game's setup data as the clients rebuild it (with the current deadlines).</summary>
        internal SXPAdditionalData RebuildData(ServerGame sg)
        {
            var data = ServerJson.Clone(sg.Setup);
            data.PlayerDueTimes = sg.Game.MetaGameInfos.PlayerDueTimes == null
                ? new Dictionary<Guid, DateTime>()
                : new Dictionary<Guid, DateTime>(sg.Game.MetaGameInfos.PlayerDueTimes);
            return data;
        }

        private PlayerIdNamePic Seat(Guid accountId)
        {
            var account = signIn.FindAccount(accountId);
            return new PlayerIdNamePic { Id = accountId, Name = account.DisplayName, ImageUrl = account.ProfilePicUrl };
        }

        private PlayerIdNamePic AiSeat(int index)
        {
            var names = AINames != null && AINames.Length > 0 ? AINames : new[] { "AI" };
            return new PlayerIdNamePic
            {
                Id = Guid.NewGuid(),
                Name = names[index % names.Length] + " (AI)",
                ImageUrl = "AI_" + (index % names.Length)
            };
        }

        private ServerGame CreateGame(string prefix, GameOrigin origin, List<PlayerIdNamePic> seats, ICollection<Guid> aiSeats,
                                      SXPAdditionalData options, int turnTimeInMinutes, List<Action> outbox)
        {
            if (seats.Count < 2 || seats.Count > 5)
                throw new HubRefusal("SXP is played by 2 to 5 players, not " + seats.Count);
            if (string.IsNullOrEmpty(prefix))
                prefix = "sxp";
            var id = Guid.NewGuid();
            var type = origin == GameOrigin.Ranked ? GameType.Online : origin == GameOrigin.FastQueue ? GameType.OnlineOpen : GameType.OnlinePrivate;
            options = options ?? new SXPAdditionalData();
            var setup = new SXPAdditionalData
            {
                AdvancedBoard = options.AdvancedBoard,
                Investors = options.Investors,
                Bonds = options.Bonds,
                CommoditiesAndTaxes = options.CommoditiesAndTaxes,
                ForecastDie = options.ForecastDie,
                InvestorBidding = options.InvestorBidding,
                RandomSeed = options.RandomSeed != 0 ? options.RandomSeed : random.Next(1, int.MaxValue),
                GameType = type,
                GameId = id,
                TurnTimeInMinutes = Math.Max(1, turnTimeInMinutes),
                SortedPlayerNamePairs = seats.Select(s => new PlayerIdNamePic { Id = s.Id, Name = s.Name, ImageUrl = s.ImageUrl }).ToList()
            };

            var game = controller.CreateNewGame(new CustomGameDescription
            {
                GameType = type,
                GameId = id,
                TurnTimeInMinutes = setup.TurnTimeInMinutes,
                SortedPlayerNamePairs = setup.SortedPlayerNamePairs,
                AdditionalGameData = setup
            });
            game.NetworkGameInfos = new NetworkGameInfos
            {
                AdditionalGameData = setup,
                PlayerIds = seats.Select(s => s.Id).ToList(),
                Version = 1
            };

            var sg = new ServerGame(id, prefix, origin, setup) { Game = game };
            sg.Seats.AddRange(setup.SortedPlayerNamePairs);
            foreach (var seat in seats)
            {
                if (aiSeats != null && aiSeats.Contains(seat.Id))
                {
                    sg.CasualAIs.Add(seat.Id);
                    game.Players[seat.Id].IsAI = true;
                }
                else
                {
                    sg.Humans.Add(seat.Id);
                    var state = RequireState(seat.Id);
                    if (!state.Games.Contains(prefix))
                        state.Games.Add(prefix);
                }
            }

            controller.StartGame(game, new ServerMessageManager(game, false));
            games[id] = sg;
            Note(origin + " game " + id + " started: " + string.Join(", ", seats.Select(s => s.Name)) + ", seed " + setup.RandomSeed);
            AfterMoves(sg, outbox);
            return sg;
        }

        private ServerGame RequireGame(Guid gameId)
        {
            ServerGame sg;
            if (!games.TryGetValue(gameId, out sg))
                throw new HubRefusal("Unknown game " + gameId);
            return sg;
        }

        /// <summary>The game, for one of its accounts that has accepted it.</summary>
        private ServerGame RequirePlayedGame(Guid gameId, Guid accountId)
        {
            var sg = RequireGame(gameId);
            if (!sg.Humans.Contains(accountId))
                throw new HubRefusal("Not a player of game " + gameId);
            if (sg.PendingInvitees.Contains(accountId))
                throw new HubRefusal("The invitation to game " + gameId + " has not been accepted");
            return sg;
        }

        private static bool IsMove(IddNetSignal signal)
        {
            return signal is RequestCleverChandaSignal || signal is RequestMayKnowMarthaSignal || signal is RequestCrazyCramerSignal ||
                   signal is RequestCompleteIntegerSignal || signal is RequestCompleteIntegerListSignal;
        }

        private static Guid MoveGameId(IddNetSignal signal)
        {
            if (signal is RequestCleverChandaSignal) return ((RequestCleverChandaSignal)signal).GameId;
            if (signal is RequestMayKnowMarthaSignal) return ((RequestMayKnowMarthaSignal)signal).GameId;
            if (signal is RequestCrazyCramerSignal) return ((RequestCrazyCramerSignal)signal).GameId;
            if (signal is RequestCompleteIntegerSignal) return ((RequestCompleteIntegerSignal)signal).GameId;
            if (signal is RequestCompleteIntegerListSignal) return ((RequestCompleteIntegerListSignal)signal).GameId;
            return Guid.Empty;
        }

        /// <summary>
        /// A player's moves (and, endTurn, the end of his turn) in one game, applied as a whole or not at all; the
        /// recorded messages go to the other players, then the AI seats move.
        /// </summary>
        private void PlayMoves(HubCall call, Guid gameId, IList<IddNetSignal> signals, bool endTurn)
        {
            var caller = call.Caller;
            var sg = RequirePlayedGame(gameId, caller);
            if (sg.Ended)
                throw new HubRefusal("Game " + gameId + " has ended");
            if (!sg.PlaysOwnSeat(caller))
                throw new HubRefusal("The AI plays this seat now");
            signals = signals ?? new List<IddNetSignal>();
            foreach (var signal in signals)
            {
                if (signal == null || !IsMove(signal))
                    throw new HubRefusal("Not a move of this game: " + (signal == null ? "null" : signal.GetType().Name));
                var moveGame = MoveGameId(signal);
                if (moveGame != Guid.Empty && moveGame != gameId)
                    throw new HubRefusal("A move of game " + moveGame + " was sent with game " + gameId);
            }

            var backup = ServerJson.Clone(sg.Game);
            var game = sg.Game;
            var manager = new ServerMessageManager(game, false);
            try
            {
                TypeSwitch moves = controller.CreateServerEndTurnTypeSwitch(game, caller, manager);
                foreach (var signal in signals)
                    moves.Switch(signal);
                if (endTurn)
                {
                    if (!(game.RoundDescription.ActionToComplete is EndTurnAction) || !game.AwaitingEndTurnFromPlayers.Contains(caller))
                        throw new HubRefusal("No end of turn is awaited from this player");
                    controller.ServerEndTurn(game, caller, manager);
                    manager.RecordEndTurn(caller);
                }
            }
            catch (Exception e)
            {
                sg.Game = backup;
                if (e is HubRefusal)
                    throw;
                throw new HubRefusal("Move refused by the rules: " + e.Message);
            }

            Record(sg, manager.Recorded, call.Outbox, call.Connection);
            AfterMoves(sg, call.Outbox);
        }

        /// <summary>Stores the messages as a turn step and streams them to the game's players (except one connection).</summary>
        private void Record(ServerGame sg, List<garvoVoMessageBase> messages, List<Action> outbox, HubConnection except)
        {
            if (messages.Count == 0)
                return;
            sg.Game.TurnSteps.Add(new TurnStep { Actions = new List<garvoVoMessageBase>(messages) });
            foreach (var account in sg.Humans.Where(h => !sg.PendingInvitees.Contains(h)))
            {
                foreach (var message in messages)
                    Push(account, message, outbox, except);
            }
        }

        /// <summary>After a change: the AI seats move, the deadline is renewed, an ended game is scored.</summary>
        private void AfterMoves(ServerGame sg, List<Action> outbox)
        {
            DriveAis(sg, outbox);
            var meta = sg.Game.MetaGameInfos;
            if (meta.GameEnded)
            {
                meta.NextTurnDueTime = DateTime.MaxValue;
                if (!sg.Finalized)
                    FinishGame(sg);
                return;
            }
            DateTime next = DateTime.MaxValue;
            foreach (var id in sg.Awaited())
            {
                DateTime due;
                if (meta.PlayerDueTimes != null && meta.PlayerDueTimes.TryGetValue(id, out due) && due < next)
                    next = due;
            }
            meta.NextTurnDueTime = next;
        }

        /// <summary>Lets the AI seats play while the game waits for one of them.</summary>
        private void DriveAis(ServerGame sg, List<Action> outbox)
        {
            for (int turns = 0; !sg.Ended && sg.AiFailure == null; turns++)
            {
                var game = sg.Game;
                Guid actor = Guid.Empty;
                bool endTurn = game.RoundDescription.ActionToComplete is EndTurnAction;
                if (endTurn)
                    actor = game.AwaitingEndTurnFromPlayers.FirstOrDefault(sg.IsAiSeat);
                else if (game.AwaitingInputFromPlayers.Count > 0 && sg.IsAiSeat(game.AwaitingInputFromPlayers[0]))
                    actor = game.AwaitingInputFromPlayers[0];
                if (actor == Guid.Empty)
                    return;
                if (turns >= 100000)
                {
                    sg.AiFailure = "The AI seats did not hand the game back";
                    Note("game " + sg.Id + ": " + sg.AiFailure);
                    return;
                }

                if (sg.Ai == null)
                    sg.Ai = (ISXPAI)controller.CreateServerAI(game);
                var manager = new ServerMessageManager(game, true);
                manager.BeginDecision();
                if (endTurn)
                    sg.Ai.DoEndTurn(game, manager, actor);
                else
                    controller.RunServerAI(game, manager, sg.Ai);
                manager.EndDecision();
                Record(sg, manager.Recorded, outbox, null);
            }
        }

        /// <summary>The player gives up: the rules end the game (Surrender); recorded and streamed.</summary>
        private void SurrenderGame(HubCall call, Guid gameId)
        {
            var sg = RequirePlayedGame(gameId, call.Caller);
            if (sg.Ended)
                return;
            if (!sg.PlaysOwnSeat(call.Caller))
                throw new HubRefusal("The AI plays this seat now");
            var game = sg.Game;
            GameLogicController.Surrender(game, call.Caller, new ServerMessageManager(game, false));
            var message = new NotifySurrenderActionStreamMessage { SurrenderId = call.Caller, GameId = gameId, MessageID = Guid.NewGuid() };
            Record(sg, new List<garvoVoMessageBase> { message }, call.Outbox, call.Connection);
            Note(Describe(call.Caller) + " surrendered game " + gameId);
            AfterMoves(sg, call.Outbox);
        }

        /// <summary>
        /// The caller claims that another player's turn is overdue: every awaited player (not the caller) whose
        /// deadline has passed on the server's clock is taken over by the AI (AITakeOver; fewer than two players
        /// left end the game, the caller winning a two-player game); recorded as NotifyAiTakeOverMessage.
        /// </summary>
        private void ClaimOverdueTurn(HubCall call, Guid gameId)
        {
            var sg = RequirePlayedGame(gameId, call.Caller);
            if (sg.Ended)
                throw new HubRefusal("Game " + gameId + " has ended");
            if (!sg.PlaysOwnSeat(call.Caller))
                throw new HubRefusal("The AI plays this seat now");
            var game = sg.Game;
            var now = Clock();
            var overdue = sg.Awaited().Where(id =>
            {
                DateTime due;
                return id != call.Caller && sg.PlaysOwnSeat(id) && game.MetaGameInfos.PlayerDueTimes != null &&
                       game.MetaGameInfos.PlayerDueTimes.TryGetValue(id, out due) && due <= now;
            }).ToList();
            if (overdue.Count == 0)
                throw new HubRefusal("No other player's turn is overdue");

            var messages = new List<garvoVoMessageBase>();
            var manager = new ServerMessageManager(game, false);
            foreach (var id in overdue)
            {
                GameLogicController.AITakeOver(game, id, manager);
                messages.Add(new NotifyAiTakeOverMessage { PlayerId = id, GameId = gameId, MessageID = Guid.NewGuid() });
                Note("game " + gameId + ": the AI takes over " + Describe(id) + " (claimed by " + Describe(call.Caller) + ")");
            }
            Record(sg, messages, call.Outbox, null);
            AfterMoves(sg, call.Outbox);
        }

        /// <summary>An invitee accepts (plays from now on) or declines (the game is called off) a custom game.</summary>
        private void AnswerInvitation(HubCall call, Guid gameId, bool accept)
        {
            var sg = RequireGame(gameId);
            var caller = call.Caller;
            if (!sg.Humans.Contains(caller))
                throw new HubRefusal("Not invited to game " + gameId);
            bool pending = sg.PendingInvitees.Contains(caller);
            if (!pending)
            {
                if (accept)
                    return;
                throw new HubRefusal("The invitation to game " + gameId + " was accepted already");
            }
            RemoveInvitations(caller, gameId);
            if (accept)
            {
                sg.PendingInvitees.Remove(caller);
                Note(Describe(caller) + " accepted game " + gameId);
                if (sg.PendingInvitees.Count == 0)
                {
                    foreach (var account in sg.Humans)
                        Push(account, new StartGameStreamMessage { GameId = gameId, MessageID = Guid.NewGuid() }, call.Outbox);
                }
                return;
            }

            games.Remove(gameId);
            var joined = sg.Humans.Where(h => !sg.PendingInvitees.Contains(h) && h != caller).ToList();
            foreach (var invitee in sg.PendingInvitees)
                RemoveInvitations(invitee, gameId);
            foreach (var account in joined)
                Push(account, new MatchmakingCanceledStreamMessage { GameId = gameId, MessageID = Guid.NewGuid(), UserCount = joined.Count }, call.Outbox);
            Note(Describe(caller) + " declined game " + gameId + "; it is called off");
        }

        private void RemoveInvitations(Guid accountId, Guid gameId)
        {
            var state = State(accountId);
            if (state != null)
                state.Notifications.RemoveAll(m => m.Notification is NotifyCustomTwoPlayerGameCreated && m.Notification.GameId == gameId);
        }

        /// <summary>Puts the caller into the ranked queue (GameRequestCount more games) and matches.</summary>
        private void JoinRankedQueue(HubCall call, int count)
        {
            var entry = QueueEntryOf(rankedQueue, call.Caller, call.Prefix);
            entry.Count = Math.Min(20, entry.Count + Math.Max(1, count));
            foreach (var connection in connections.Where(c => c.AccountId == call.Caller).ToList())
            {
                var json = ServerJson.Write(new MatchMakingQueueJoinedStreamMessage { ServerTime = Clock(), MessageID = Guid.NewGuid() });
                call.Outbox.Add(() => connection.Deliver(json));
            }
            Match(rankedQueue, call.Prefix, GameOrigin.Ranked, call.Outbox);
        }

        /// <summary>Enters (true) or leaves (false) the fast queue, and matches.</summary>
        private void FastQueue(HubCall call, bool join)
        {
            if (!join)
            {
                fastQueue.RemoveAll(e => e.AccountId == call.Caller && e.Prefix == call.Prefix);
                return;
            }
            var entry = QueueEntryOf(fastQueue, call.Caller, call.Prefix);
            entry.Count = 1;
            Match(fastQueue, call.Prefix, GameOrigin.FastQueue, call.Outbox);
        }

        private QueueEntry QueueEntryOf(List<QueueEntry> queue, Guid accountId, string prefix)
        {
            var entry = queue.FirstOrDefault(e => e.AccountId == accountId && e.Prefix == prefix);
            if (entry == null)
            {
                entry = new QueueEntry { AccountId = accountId, Prefix = prefix, Order = ++queueOrder };
                queue.Add(entry);
            }
            return entry;
        }

        /// <summary>While enough players wait, makes a game of the longest waiting ones.</summary>
        private void Match(List<QueueEntry> queue, string prefix, GameOrigin origin, List<Action> outbox)
        {
            int needed = Math.Max(2, Math.Min(5, origin == GameOrigin.Ranked ? RankedPlayersPerGame : FastQueuePlayersPerGame));
            while (true)
            {
                var waiting = queue.Where(e => e.Prefix == prefix && e.Count > 0).OrderBy(e => e.Order).Take(needed).ToList();
                if (waiting.Count < needed)
                    return;
                foreach (var entry in waiting)
                {
                    entry.Count--;
                    if (entry.Count <= 0)
                        queue.Remove(entry);
                }
                var seats = waiting.Select(e => Seat(e.AccountId)).OrderBy(s => random.Next()).ToList();
                var sg = origin == GameOrigin.Ranked
                    ? CreateGame(prefix, origin, seats, null, RankedOptions, RankedTurnTimeInMinutes, outbox)
                    : CreateGame(prefix, origin, seats, null, FastQueueOptions, FastQueueTurnTimeInMinutes, outbox);
                foreach (var seat in seats)
                {
                    Push(seat.Id, new MatchMakedGameCreatedStreamMessage { GameId = sg.Id, MessageID = Guid.NewGuid() }, outbox);
                    Push(seat.Id, new StartGameStreamMessage { GameId = sg.Id, MessageID = Guid.NewGuid() }, outbox);
                }
            }
        }

        /// <summary>Whose turn it is in the running game (awaited for input or for the end of the turn).</summary>
        private static bool IsTurnOf(ServerGame sg, Guid accountId)
        {
            return !sg.Ended && sg.Awaited().Contains(accountId);
        }
    }
}
