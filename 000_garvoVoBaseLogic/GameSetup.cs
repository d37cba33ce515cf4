using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;

namespace garvoVo.BaseLogic
{
    /// <summary>
    /// What the base knows of a game besides its rules: type, turn length, deadlines and outcome.
    /// </summary>
    [Serializable]
    public class MetaGameInfos
    {
        public GameType GameType { get; set; }

        public TimeSpan TimeForTurn { get; set; }

        public DateTime GameStartDate { get; set; }

        public Dictionary<Guid, DateTime> PlayerDueTimes { get; set; }

        public Dictionary<Guid, TimeSpan> PlayerTurnTimeQuotas { get; set; }

        /// <summary>
        /// When the current turn falls due (DateTime.MaxValue: no deadline).
        /// </summary>
        public DateTime NextTurnDueTime { get; set; }

        public bool GameEnded { get; set; }

        public Guid WinnerId { get; set; }

        public Dictionary<Guid, int> PlayerIdRankDictionary { get; set; }

        public MetaGameInfos() { }

        /// <summary>
        /// The dictionaries are copied, so a snapshot never shares them with its source.
        /// </summary>
        public MetaGameInfos(MetaGameInfos copy)
        {
            GameType = copy.GameType;
            TimeForTurn = copy.TimeForTurn;
            GameStartDate = copy.GameStartDate;
            NextTurnDueTime = copy.NextTurnDueTime;
            GameEnded = copy.GameEnded;
            WinnerId = copy.WinnerId;
            if (copy.PlayerDueTimes != null)
                PlayerDueTimes = new Dictionary<Guid, DateTime>(copy.PlayerDueTimes);
            if (copy.PlayerTurnTimeQuotas != null)
                PlayerTurnTimeQuotas = new Dictionary<Guid, TimeSpan>(copy.PlayerTurnTimeQuotas);
            if (copy.PlayerIdRankDictionary != null)
                PlayerIdRankDictionary = new Dictionary<Guid, int>(copy.PlayerIdRankDictionary);
        }
    }

    /// <summary>
    /// Description of a game to create: players in seat order, turn length and the game's own
    /// setup data.
    /// </summary>
    [Serializable]
    public class CustomGameDescription
    {
        public GameType GameType { get; set; }

        public Guid GameId { get; set; }

        public int TurnTimeInMinutes { get; set; }

        public List<PlayerIdNamePic> SortedPlayerNamePairs { get; set; }

        public IAdditionalGameData AdditionalGameData { get; set; }
    }

    /// <summary>
    /// The messages recorded during one turn, in the order they were applied.
    /// </summary>
    [Serializable]
    public class TurnStep
    {
        public List<garvoVoMessageBase> Actions { get; set; } = new List<garvoVoMessageBase>();
    }
}
