/*
 * Holds one player's identity, money, bonds, per-type counts, investors and the forecasts they
 * know. The copy constructor copies every one of these into new arrays and lists, including each
 * row of the jagged arrays, so a Game copy can change a player without touching the source.
 */
using System;
using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.Logic.SXP.Model 
{
    [Serializable]
    public class Player : IBasePlayer<Player, Statistics>
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public float Score { get; set; }

        public string ImageUrl { get; set; }

        public bool IsAI { get; set; }

        public bool DroppedOut { get; set; }

        public IGameStatistics BaseStatistics()
        {
            return Stats;
        }

        public Statistics Stats { get; set; }

        public int Cash { get; set; }

        public int Bonds { get; set; }

        public int[] Commodities { get; set; }

        public int[][] NumberActionCards { get; set; }

        public int[] UnpaidFees { get; set; }

        public List<InvestorType> Investors { get; set; }

        public int[][] NumberRegularShares { get; set; }

        public int[][] NumberSplitShares { get; set; }

        public bool[][] HasNoShares { get; set; }

        public List<ForecastPair> KnownForecasts { get; set; }

        public Player() { }

        /// <summary>
        /// Unlike Game's copy constructor, none of the source arrays, lists or Stats are checked
        /// for null, so each must be set.
        /// </summary>
        public Player(Player copy)
        {

            Id = copy.Id;
            Name = copy.Name;
            Score = copy.Score;
            ImageUrl = copy.ImageUrl;
            IsAI = copy.IsAI;
            DroppedOut = copy.DroppedOut;
            Stats = new Statistics(copy.Stats);
            Cash = copy.Cash;
            Bonds = copy.Bonds;
            Commodities = (int[])copy.Commodities.Clone();
            // Cloning the outer array alone would share the rows, so each row is cloned. Example:
            // copying [[1,2],[0,3]] and then setting copy[0][1] to 5 leaves the source row at
            // [1,2].
            NumberActionCards = new int[copy.NumberActionCards.Length][];
            for (int i = 0; i < NumberActionCards.Length; i++)
            {
                NumberActionCards[i] = (int[])copy.NumberActionCards[i].Clone();
            }

            UnpaidFees = (int[])copy.UnpaidFees.Clone();
            Investors = new List<InvestorType>(copy.Investors);

            NumberRegularShares = new int[copy.NumberRegularShares.Length][];
            for (int i = 0; i < NumberRegularShares.Length; i++)
            {
                NumberRegularShares[i] = (int[])copy.NumberRegularShares[i].Clone();
            }

            NumberSplitShares = new int[copy.NumberSplitShares.Length][];
            for (int i = 0; i < NumberSplitShares.Length; i++)
            {
                NumberSplitShares[i] = (int[])copy.NumberSplitShares[i].Clone();
            }

            HasNoShares = new bool[copy.HasNoShares.Length][];
            for (int i = 0; i < HasNoShares.Length; i++)
            {
                HasNoShares[i] = (bool[])copy.HasNoShares[i].Clone();
            }

            // Each known forecast gets its own ForecastPair, so changing one in the copy leaves
            // the source player's list alone.
            KnownForecasts = new List<ForecastPair>();
            foreach (var item in copy.KnownForecasts)
            {
                KnownForecasts.Add(new ForecastPair(item));
            }
        }
    }
}
