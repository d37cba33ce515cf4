/*
 * Keeps a player's match and collection counters plus 16 investor flags. The copy constructor
 * gives a copy its own flag array, and Combine merges two Statistics into a new one without
 * changing either input.
 */
using garvoVo.BaseLogic.BaseModel;
using System;

namespace garvoVo.Logic.SXP.Model {
    [Serializable]
    public class Statistics : IGameStatistics
    {
        /// <summary>
        /// Combine reads exactly 16 entries from both inputs, so an array shorter than 16 there
        /// throws IndexOutOfRangeException.
        /// </summary>
        public bool[] InvestorTriggered = new bool[16];

        /// <summary>
        /// InvestorTriggered is copied into an array of the copy's own.
        /// </summary>
        public Statistics(Statistics copy)
        {            
            this.InvestorTriggered = (bool[])copy.InvestorTriggered.Clone();
            // The remaining fields are ints and are copied by value.
            this.PlayedMatches = copy.PlayedMatches;
            this.WonMatches = copy.WonMatches;
            this.LostMatches = copy.LostMatches;
            this.PlayedFriendlyMatches = copy.PlayedFriendlyMatches;
            this.WonFriendlyMatches = copy.WonFriendlyMatches;
            this.LostFriendlyMatches = copy.LostFriendlyMatches;
            this.HighestELOScore = copy.HighestELOScore;
            this.CurrentELOScore = copy.CurrentELOScore;
            this.MoneyCollected = copy.MoneyCollected;
            this.CommoditiesCollected = copy.CommoditiesCollected;
            this.BondsCollected = copy.BondsCollected;
            this.StocksCollected = copy.StocksCollected;
        }

        public Statistics() { }

        /// <summary>
        /// The explicit zero initializers match the int default, so a parameterless Statistics
        /// starts with every counter at 0.
        /// </summary>
        public int PlayedMatches { get; set; } = 0;
        public int WonMatches { get; set; } = 0;
        public int LostMatches { get; set; } = 0;
        public int PlayedFriendlyMatches { get; set; } = 0;
        public int WonFriendlyMatches { get; set; } = 0;
        public int LostFriendlyMatches { get; set; } = 0;
        public int HighestELOScore { get; set; } = 0;
        public int CurrentELOScore { get; set; } = 0;

        // SXP - General
        public int MoneyCollected { get; set; } = 0;
        public int CommoditiesCollected { get; set; } = 0;
        public int BondsCollected { get; set; } = 0;
        public int StocksCollected { get; set; } = 0;

        /// <summary>
        /// Both arguments must be Statistics or the casts throw. Counters are summed,
        /// HighestELOScore takes the larger value, and CurrentELOScore is taken from
        /// second.CurrentELOScore, the later of the two.
        /// </summary>
        public IGameStatistics Combine(IGameStatistics first, IGameStatistics second)
        {
            var stat1 = (Statistics)first;
            var stat2 = (Statistics)second;
            // Example: stat1 with HighestELOScore 1200, CurrentELOScore 1100 and PlayedMatches 3,
            // combined with stat2 at 1150, 1150 and 2, gives HighestELOScore 1200, CurrentELOScore
            // 1150 and PlayedMatches 5.
            var cStat = new Statistics()
            {
                CurrentELOScore = stat2.CurrentELOScore,
                HighestELOScore = (stat1.HighestELOScore > stat2.HighestELOScore) ? stat1.HighestELOScore : stat2.HighestELOScore,
                LostMatches = stat1.LostMatches + stat2.LostMatches,
                PlayedMatches = stat1.PlayedMatches + stat2.PlayedMatches,
                WonMatches = stat1.WonMatches + stat2.WonMatches,
                PlayedFriendlyMatches = stat1.PlayedFriendlyMatches + stat2.PlayedFriendlyMatches,
                WonFriendlyMatches = stat1.WonFriendlyMatches + stat2.WonFriendlyMatches,
                LostFriendlyMatches = stat1.LostFriendlyMatches + stat2.LostFriendlyMatches,

                MoneyCollected = stat1.MoneyCollected + stat2.MoneyCollected,
                CommoditiesCollected = stat1.CommoditiesCollected + stat2.CommoditiesCollected,
                BondsCollected = stat1.BondsCollected + stat2.BondsCollected,
                StocksCollected = stat1.StocksCollected + stat2.StocksCollected
            };

            // cStat's array comes from the field initializer, so it is already 16 entries long.
            for(int i = 0; i < 16; i++)
            {
                // A flag is true if either input has it set. Example: false and true give true;
                // false and false stay false.
                cStat.InvestorTriggered[i] = stat1.InvestorTriggered[i] || stat2.InvestorTriggered[i];
            }

            return cStat;
        }
    }
}
