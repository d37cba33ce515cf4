using System;

namespace garvoVo.Logic.SXP.Model
{
    [Serializable()]
    public enum InvestorType
    {
        // phase 2 investors

        // dico results match, the associated binary value of each of the outcomes is :
        // b0 bust1, b1 bust2, b2 bust3, b3 bust4, b4 grow1, b5 grow2, b6 grow3, b7 grow4, b8 grow5
        // b9 divi1, b10 divi2, b11 divi3, result is a 12 bit wide bitfield for each investor
        AgileAna, // 0 0 0 5 0 0 5 5 5 3 3 3	1D767
        /// <summary>
        /// The hex value beside each investor is that investor's 12 bit outcome field; n/a marks
        /// investors with no dice pattern.
        /// </summary>
        BillionaireBill, // 3 3 3 3 3 3 3 1 1 1 1 1		01207
        /// <summary>
        /// BrokerBernie takes a dice spot and counts as if setup had rolled 16.
        /// </summary>
        BrokerBernie, // occupied a meeple on one of the dice spots pretend setup rolled 16	n/a
        CleverChanda, // n/a
        CrazyCramer, // n/a
        CunningCarlos, // 3 3	3 4 4 5 5 5 3 3 2 2 0	107FB
        DaringDangote, // 2 2 3 3 3 3 2 2 0 0 0 0		012F0
        DiscountDonald, // 0 0 4 4 4 5 4 4 4 3 3 0		013F8
        DividendDeborah, // 3 3 0 0 0 1 1 1 1 0 0 5		0D067
        GoldenGraham, // 3 3 3 2 2 2 2 2 0 0 0 0		00FC0
        LucrativeLi, // 3 3 3 2 2 2 2 0 0 0 0 0		007C0
        MaverickMark, //	n/a
        MayknowMartha, // 0 0 3 3 3 3 4 4 4 3 3 3		01F6C
        SecretiveStuart, // 4 4 3 0 2 2 2 2 2 0 0 0		01217
        TacticalTalal, // 2 2 2 2 2 2 3 3 3 3 3 3		01FFF
        WiseWarren, // n/a

        /// <summary>
        /// None keeps its place as the last value so that all real investors stay below it.
        /// </summary>
        None // used during selection to signal that an investor hasn't selected one of investors that have become
             // the investors of a player.  Can also be %in the messages, because the client doesn't necessarily know
             // which card the investor has selected
    }
}
