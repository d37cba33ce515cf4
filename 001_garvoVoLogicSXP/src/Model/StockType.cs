using System;

namespace garvoVo.Logic.SXP.Model
{
    [Serializable()]
    public enum StockType
    {
        CosmicComputers,
        BottomlineBank,
        LeadingLaboratories,
        AmericanAutomotive,
        StanfordSteel,
        EpicElectric,
        /// <summary>
        /// Unknown lets the client hold a stock card that it cannot yet tell has been revealed.
        /// </summary>
        Unknown,    // not used at all in this logic implementation
                    // for some type checking to be happy
                    // used in the implementation of the client message manager, when it doesn't know that
                    // a stock card the the logic message manager supplied has been revealed already
        None,       // not a stock card, used only in the messages
    }
}
