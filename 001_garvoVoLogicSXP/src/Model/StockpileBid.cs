/*
 * Serializable bid on a stock pile: the meeple's place, the owning player's Guid and the
 * CunningCarlosBlocker flag; the copy constructor copies all three.
 */
using System;

namespace garvoVo.Logic.SXP.Model 
{
    [Serializable]
    public class StockpileBid
    {
        public int CurrentMeeplePlace { get; set; }

        public Guid Owner { get; set; }

        public bool CunningCarlosBlocker { get; set; }

        public StockpileBid()
        {
        }

        public StockpileBid(StockpileBid copy)
        {
            CurrentMeeplePlace = copy.CurrentMeeplePlace;
            Owner = copy.Owner;
            CunningCarlosBlocker = copy.CunningCarlosBlocker;
        }
    }
}
