/*
 * Serializable set of boolean rule switches plus a RandomSeed, implementing IAdditionalGameData;
 * each member is an auto-property left at its default until set.
 */
using System;
using garvoVo.BaseLogic.BaseModel;

namespace garvoVo.Logic.SXP.Model 
{
    [Serializable]
    public class SXPAdditionalData : IAdditionalGameData
    {
        public bool AdvancedBoard { get; set; }

        public bool Investors { get; set; }

        public bool Bonds { get; set; }

        public bool CommoditiesAndTaxes { get; set; }

        public bool ForecastDie { get; set; }

        public int RandomSeed { get; set; }

        public bool InvestorBidding { get; set; }

        public SXPAdditionalData() { }
    }
}
