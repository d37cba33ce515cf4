/*
 * Serializable action that carries only its Type, set to ActionType.InvestorBiddingPhase on
 * construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions {
    [Serializable]
    public class InvestorBiddingPhaseAction : SXPActionBase
    {
        public InvestorBiddingPhaseAction()
        {
            this.Type = ActionType.InvestorBiddingPhase;
        }
    }
}
