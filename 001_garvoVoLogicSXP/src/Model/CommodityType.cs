using System;

namespace garvoVo.Logic.SXP.Model
{
    [Serializable()]
    public enum CommodityType
    {
        Cattle,
        Corn,
        NaturalGas,
        Gold,
        Oil,
        Platinum,
        Taxes,
        /// <summary>
        /// None pairs with FeeType.None, so a tax card carries no commodity and no fee.
        /// </summary>
        None   // only used in CommodityCard, denotes, that a card is not a commodity, but a tax card
    }
}
