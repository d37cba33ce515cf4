using System;

namespace garvoVo.BaseLogic.Mechanics.ELO_Rating
{
    /// <summary>
    /// One player's ELO outcome of a ranked game: the account and its ranking points.
    /// </summary>
    [Serializable]
    public class ELOMatchResult
    {
        public Guid AccountId { get; set; }

        public int RankingPoints { get; set; }
    }
}
