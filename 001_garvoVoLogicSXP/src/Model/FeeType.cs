using System;

namespace garvoVo.Logic.SXP.Model
{
    [Serializable()]
    public enum FeeType
    {
        F1K,
        F2K,
        F3K,
        /// <summary>
        /// Only commodity cards that are tax cards use None.
        /// </summary>
        None     // not a fee card, used only in CommodityCards, when they are tax cards, not commodity cards
    }
}
