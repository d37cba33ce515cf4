using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.Mechanics.ELO_Rating;

namespace garvoVo.BaseLogic.BaseModel
{
    /// <summary>
    /// 0, 1 and 4 are the online kinds (server games with turn deadlines); a saved copy of an
    /// online game is rewritten to 2, the one local kind (local games against the computer or
    /// hot-seat, downloaded copies, rebuilt replays). PlayerIsAi only marks, on the client, an
    /// online game in which the local player's seat was taken over by the AI.
    /// </summary>
    public enum GameType
    {
        Online = 0,
        OnlinePrivate = 1,
        Local2Players = 2,
        Tutorial = 3,
        OnlineOpen = 4,
        Replay = 5,
        PlayerIsAi = 6
    }

    /// <summary>
    /// A view of a game that does not depend on its rules, for the server, the time helper and
    /// reloading.
    /// </summary>
    public interface IBaseGameBase
    {
        Guid Id { get; set; }
        MetaGameInfos MetaGameInfos { get; set; }
        NetworkGameInfos NetworkGameInfos { get; set; }
        List<TurnStep> TurnSteps { get; set; }
        Dictionary<Guid, IBasePlayerBase> BasePlayersDict();
    }

    public interface IBaseGame<TGame, TPlayer, TStats> : IBaseGameBase
        where TGame : IBaseGame<TGame, TPlayer, TStats>
        where TPlayer : IBasePlayer<TPlayer, TStats>
        where TStats : IGameStatistics
    {
        Dictionary<Guid, TPlayer> Players { get; set; }
        TGame PreviousState { get; set; }
    }

    public interface IBasePlayerBase
    {
        Guid Id { get; set; }
        string Name { get; set; }
        string ImageUrl { get; set; }
        bool IsAI { get; set; }
        bool DroppedOut { get; set; }
        IGameStatistics BaseStatistics();
    }

    public interface IBasePlayer<TPlayer, TStats> : IBasePlayerBase
        where TPlayer : IBasePlayer<TPlayer, TStats>
        where TStats : IGameStatistics
    {
        TStats Stats { get; set; }
    }

    public interface IGameStatistics
    {
        int PlayedMatches { get; set; }
        int WonMatches { get; set; }
        int LostMatches { get; set; }
        int PlayedFriendlyMatches { get; set; }
        int WonFriendlyMatches { get; set; }
        int LostFriendlyMatches { get; set; }
        int HighestELOScore { get; set; }
        int CurrentELOScore { get; set; }
        IGameStatistics Combine(IGameStatistics first, IGameStatistics second);
    }

    /// <summary>
    /// A game's setup data. The base fills in the part every game has (type, id, turn length,
    /// seats, deadlines); each game adds its own options in a subclass.
    /// </summary>
    [Serializable]
    public abstract class IAdditionalGameData
    {
        public GameType GameType { get; set; }

        public Guid GameId { get; set; }

        public int TurnTimeInMinutes { get; set; }

        public List<PlayerIdNamePic> SortedPlayerNamePairs { get; set; }

        public Dictionary<Guid, DateTime> PlayerDueTimes { get; set; }
    }

    /// <summary>
    /// What the server keeps of an online game; local games have none (or only the Version of
    /// the client that plays them). EloMatchResults stays null until a ranked game has ended.
    /// </summary>
    [Serializable]
    public class NetworkGameInfos
    {
        public IAdditionalGameData AdditionalGameData { get; set; }

        public List<Guid> PlayerIds { get; set; }

        public List<ELOMatchResult> EloMatchResults { get; set; }

        public int Version { get; set; }

        public NetworkGameInfos() { }

        /// <summary>
        /// Accepts null, so that copying a local game works. The lists are copied, the results
        /// in them are shared.
        /// </summary>
        public NetworkGameInfos(NetworkGameInfos copy)
        {
            if (copy == null)
                return;
            AdditionalGameData = copy.AdditionalGameData;
            if (copy.PlayerIds != null)
                PlayerIds = new List<Guid>(copy.PlayerIds);
            if (copy.EloMatchResults != null)
                EloMatchResults = new List<ELOMatchResult>(copy.EloMatchResults);
            Version = copy.Version;
        }
    }

    [Serializable]
    public class PlayerIdNamePic
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string ImageUrl { get; set; }
    }

    /// <summary>
    /// Where the client is, for its top panel: in the menus, in a game, at a game's end, in the
    /// end-of-game calculation, or skipping through.
    /// </summary>
    public enum GameState
    {
        InMenu = 0,
        InGame = 1,
        GameEnded = 2,
        Calculation = 3,
        Skip = 4
    }

    /// <summary>
    /// The information brokers a player may ask about another player's forecasts. The client
    /// sends the value as the index of the forecast to look at (Martha: 0, the first one, as the
    /// AI does).
    /// </summary>
    public enum InformationBrokerType
    {
        Martha = 0
    }
}
