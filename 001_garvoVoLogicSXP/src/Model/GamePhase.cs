/*
 * Names the game phases. The trailing comments count them from 1, so each is one more than the
 * integer value; InvestorBiddingPhase has no number and is declared last.
 */
using System;

namespace garvoVo.Logic.SXP.Model
{
    [Serializable()]
    public enum GamePhase
    {
        InvestorpickingPhase,   // 1
        SetupPhase,             // 2
        BondbuyingPhase,        // 3
        InformationPhase,       // 4
        SupplyPhase,            // 5
        DemandPhase,            // 6
        ActionPhase,            // 7
        SellingPhase,           // 8
        MovementPhase,          // 9
        RoundEndPhase,          // 10
        EndPhase,               // 11
		InvestorBiddingPhase,
    }
}
