/*
 * Serializable card in a deck or stock pile, with its types, the Guid of the player who placed it
 * and the players who know it. The copy constructor gives each copy its own KnownBy list, which
 * Game relies on when it duplicates decks and piles.
 */
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.SXP.Model
{
    [Serializable]
    public class StockpileCard
    {
        public StockType StockType { get; set; }
        public ActionCardType ActionCardType { get; set; }
        public CommodityType CommodityType { get; set; }
        public FeeType FeeType { get; set; }
        public CardType CardType { get; set; }

        public Guid PlacedBy { get; set; }

        public List<Guid> KnownBy { get; set; }

        public StockpileCard()
        { }

        /// <summary>
        /// The source's KnownBy must be non-null, because the List constructor throws
        /// ArgumentNullException on null.
        /// </summary>
        public StockpileCard(StockpileCard copy)
        {
            this.StockType = copy.StockType;
            this.ActionCardType = copy.ActionCardType;
            this.CommodityType = copy.CommodityType;
            this.FeeType = copy.FeeType;
            this.CardType = copy.CardType;
            this.PlacedBy = copy.PlacedBy;
            // A new list is used, so adding a player who knows the copied card leaves the source
            // card's KnownBy unchanged.
            KnownBy = new List<Guid>(copy.KnownBy);
        }
    }
}
