using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat;

// The replies the client's hubs get from the server that carry more than one value: profiles,
// friends, chat threads, statistics and ranking, replays and the player's games as turn steps.
// Plain data, read from the server's JSON (with TypeNameHandling.Auto, so that members typed by an
// interface or an abstract class, e.g. IGameStatistics or a TurnStep's actions, carry "$type").

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Social
{
    /// <summary>
    /// A player's public profile, the answer to MyProfile and Profile.
    /// </summary>
    [Serializable]
    public class AccountInfoSignal : IddNetSignal
    {
        public garvoVoAccountInfo AccountInfo { get; set; }
    }

    /// <summary>
    /// A player's friend list (pending requests included), the answer to Friends. Error holds the
    /// reason when the list could not be had.
    /// </summary>
    [Serializable]
    public class FriendsSignal : IddNetSignal
    {
        public List<FriendInfo> Friends { get; set; } = new List<FriendInfo>();

        public string Error { get; set; }
    }

    /// <summary>
    /// The replay the server keeps of a finished game, the answer to ConcreteReplay (Replay is
    /// null, or its GameId empty, when there is none).
    /// </summary>
    [Serializable]
    public class ConcreteReplaySignal : IddNetSignal
    {
        public GameReplayData Replay { get; set; }
    }

    /// <summary>
    /// One chat thread of the player with a friend: the thread's id, the friend, the thread's last
    /// message (null in a thread without messages) and how many messages the player has not read.
    /// </summary>
    [Serializable]
    public class ChatThreadWithFriendInfo
    {
        public string ChatThreadId { get; set; }

        public FriendInfo FriendInfo { get; set; }

        public ChatThreadMessage LastMessage { get; set; }

        public int UnreadMessages { get; set; }
    }

    /// <summary>
    /// The player's chat threads with friends, the answer to MyChatThreadInfosWithFriends.
    /// </summary>
    [Serializable]
    public class ChatThreadInfosWithFriendsSignal : IddNetSignal
    {
        public List<ChatThreadWithFriendInfo> ChatThreadWithFriendInfos { get; set; } = new List<ChatThreadWithFriendInfo>();
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics
{
    /// <summary>
    /// A player's statistics in this game, the answer to the game hub's Statistics. The concrete
    /// type is the game's own statistics class.
    /// </summary>
    [Serializable]
    public class GameStatisticsSignal : IddNetSignal
    {
        public IGameStatistics GameStatistics { get; set; }
    }

    /// <summary>
    /// Where a player stands in the ranking. MyRankName is "Rank" followed by the rank's number
    /// (e.g. "Rank3"), which the client turns into the rank's picture.
    /// </summary>
    [Serializable]
    public class RankingInfo
    {
        public string MyRankName { get; set; }
    }

    /// <summary>
    /// The answer to the game hub's Ranking.
    /// </summary>
    [Serializable]
    public class RankingSignal : IddNetSignal
    {
        public RankingInfo RankingInfo { get; set; }
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Chat
{
    /// <summary>
    /// A chat thread with its messages, oldest first: a game's chat, or the player's notifications
    /// thread (whose messages carry the notifications).
    /// </summary>
    [Serializable]
    public class ChatThread
    {
        public string ChatThreadId { get; set; }

        public List<ChatThreadMessage> ChatMessages { get; set; } = new List<ChatThreadMessage>();
    }

    /// <summary>
    /// The answer to RequestChatThreadForGame and RequestNotificationsThreadForUser.
    /// </summary>
    [Serializable]
    public class ChatThreadSignal : IddNetSignal
    {
        public ChatThread ChatThread { get; set; } = new ChatThread();
    }
}

namespace garvoVo.BaseLogic.garvoVoMessaging.Signals.Games
{
    /// <summary>
    /// One of the player's online games as what it is rebuilt from: its setup data (the game's own
    /// kind, TAdditionalData) and its recorded turn steps, oldest first.
    /// </summary>
    [Serializable]
    public class GameAsTurnSteps<TAdditionalData> where TAdditionalData : IAdditionalGameData
    {
        public Guid GameId { get; set; }

        public TAdditionalData AdditionalGameData { get; set; }

        public List<TurnStep> TurnSteps { get; set; } = new List<TurnStep>();
    }

    /// <summary>
    /// The answer to MyGamesAsTurnSteps: the player's running games (Games), the ended games he
    /// has not archived yet (UnarchivedEndedGames), the games in which the AI took over his seat
    /// (GamesWithPlayerIsAi), the server's clock (UTC) and the player's account id.
    /// </summary>
    [Serializable]
    public class MyGamesAsTurnStepsReplySignal<TAdditionalData> : IddNetSignal where TAdditionalData : IAdditionalGameData
    {
        public List<GameAsTurnSteps<TAdditionalData>> Games { get; set; } = new List<GameAsTurnSteps<TAdditionalData>>();

        public List<GameAsTurnSteps<TAdditionalData>> UnarchivedEndedGames { get; set; } = new List<GameAsTurnSteps<TAdditionalData>>();

        public List<GameAsTurnSteps<TAdditionalData>> GamesWithPlayerIsAi { get; set; } = new List<GameAsTurnSteps<TAdditionalData>>();

        public DateTime ServerTime { get; set; }

        public Guid UserId { get; set; }
    }
}
