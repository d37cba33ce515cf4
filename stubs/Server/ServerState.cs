// Stand-in for the game server's storage: what it keeps in memory per account (friends, notifications, statistics
// per game, online times, consent) and per game (the rules library's live game, its setup data, seats,
// invitations, archive marks, chat thread and end-of-game results).
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.PrivacyPolicy;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Model;
using SxpStatistics = garvoVo.Logic.SXP.Model.Statistics;

namespace ServerStub
{
    /// <summary>One side of a friendship as its owner sees it.</summary>
    public sealed class FriendLink
    {
        /// <summary>The owner agreed.</summary>
        public bool AcceptedSelf { get; set; }

        /// <summary>The friend agreed.</summary>
        public bool AcceptedOther { get; set; }
    }

    /// <summary>What the game server keeps of an account.</summary>
    public sealed class PlayerState
    {
        internal PlayerState(Guid id)
        {
            Id = id;
            MergeKey = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
        }

        public Guid Id { get; }

        public Dictionary<Guid, FriendLink> Friends { get; } = new Dictionary<Guid, FriendLink>();

        /// <summary>Accounts whose friend requests are refused.</summary>
        public HashSet<Guid> Blocked { get; } = new HashSet<Guid>();

        /// <summary>The notifications thread's messages (each with its Notification), oldest first.</summary>
        public List<ChatThreadMessage> Notifications { get; } = new List<ChatThreadMessage>();

        /// <summary>Statistics per game prefix (ELO included).</summary>
        public Dictionary<string, SxpStatistics> Statistics { get; } = new Dictionary<string, SxpStatistics>();

        /// <summary>How many ranked games per prefix ended (a rank is shown from the first one on).</summary>
        public Dictionary<string, int> RankedGamesEnded { get; } = new Dictionary<string, int>();

        public DateTime LastOnlineGlobalUtc { get; set; }

        public Dictionary<string, DateTime> LastOnlineByPrefix { get; } = new Dictionary<string, DateTime>();

        public List<string> Games { get; } = new List<string>();

        public SignPrivacyPolicySignal Consent { get; set; }

        public string MergeKey { get; }

        /// <summary>Games whose replay the account removed.</summary>
        public HashSet<Guid> RemovedReplays { get; } = new HashSet<Guid>();

        internal SxpStatistics StatisticsFor(string prefix, int startElo)
        {
            SxpStatistics stats;
            if (!Statistics.TryGetValue(prefix, out stats))
            {
                stats = new SxpStatistics { CurrentELOScore = startElo, HighestELOScore = startElo };
                Statistics[prefix] = stats;
            }
            return stats;
        }
    }

    /// <summary>How a game came about.</summary>
    public enum GameOrigin
    {
        /// <summary>The ranked queue (GameType.Online; ELO counts).</summary>
        Ranked,

        /// <summary>The fast queue (GameType.OnlineOpen).</summary>
        FastQueue,

        /// <summary>A game with invited friends (GameType.OnlinePrivate).</summary>
        Custom
    }

    /// <summary>A game the server runs.</summary>
    public sealed class ServerGame
    {
        internal ServerGame(Guid id, string prefix, GameOrigin origin, SXPAdditionalData setup)
        {
            Id = id;
            Prefix = prefix;
            Origin = origin;
            Setup = setup;
            CreatedUtc = DateTime.UtcNow;
            Chat = new ChatThread { ChatThreadId = id.ToString() };
        }

        public Guid Id { get; }

        public string Prefix { get; }

        public GameOrigin Origin { get; }

        /// <summary>The setup data the clients rebuild the game from (options, seed, seats, type, turn length).</summary>
        public SXPAdditionalData Setup { get; }

        /// <summary>The live game (the rules library's model).</summary>
        internal Game Game { get; set; }

        /// <summary>The seats in order.</summary>
        public List<PlayerIdNamePic> Seats { get; } = new List<PlayerIdNamePic>();

        /// <summary>The accounts playing (every seat that is not a casual AI).</summary>
        public HashSet<Guid> Humans { get; } = new HashSet<Guid>();

        /// <summary>Seats played by the server's AI from the start.</summary>
        public HashSet<Guid> CasualAIs { get; } = new HashSet<Guid>();

        /// <summary>The account that created a custom game.</summary>
        public Guid CreatorId { get; internal set; }

        /// <summary>Invited accounts that have not accepted yet.</summary>
        public HashSet<Guid> PendingInvitees { get; } = new HashSet<Guid>();

        /// <summary>Accounts that took the ended game off their lists.</summary>
        public HashSet<Guid> ArchivedBy { get; } = new HashSet<Guid>();

        public ChatThread Chat { get; }

        public DateTime CreatedUtc { get; }

        public DateTime? EndedUtc { get; internal set; }

        /// <summary>Statistics and ranks were written at its end.</summary>
        public bool Finalized { get; internal set; }

        /// <summary>Why the server's AI stopped driving this game (null: it did not).</summary>
        public string AiFailure { get; internal set; }

        public bool Ended
        {
            get { return Game.MetaGameInfos.GameEnded; }
        }

        internal ISXPAI Ai { get; set; }

        /// <summary>A copy of the live game.</summary>
        public Game Snapshot()
        {
            return ServerJson.Clone(Game);
        }

        /// <summary>Every player the server waits for (input or end of turn).</summary>
        public List<Guid> Awaited()
        {
            return Game.AwaitingInputFromPlayers.Concat(Game.AwaitingEndTurnFromPlayers).Distinct().ToList();
        }

        /// <summary>An account playing its own seat (not taken over by the AI).</summary>
        public bool PlaysOwnSeat(Guid accountId)
        {
            Player player;
            return Humans.Contains(accountId) && Game.Players.TryGetValue(accountId, out player) && !player.IsAI && !player.DroppedOut;
        }

        internal bool IsAiSeat(Guid id)
        {
            Player player;
            return Game.Players.TryGetValue(id, out player) && player.IsAI;
        }
    }
}
