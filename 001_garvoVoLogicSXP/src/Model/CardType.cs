using System;

namespace garvoVo.Logic.SXP.Model
{
    [Serializable()]
    public enum CardType
    {
        Stock,
        Action,
        Commodity,
        Fee,
        /// <summary>
        /// Cramer and Warren actions are not drawn cards; they stand for meeples placed in the
        /// supply phase.
        /// </summary>
        CramerAction,    // corresponds to a meeple in the supply phase    
        WarrenAction,    // corresponds to a meeple in the supply phase
    }
}
