/*
 * Serializable action that carries only its Type, set to ActionType.InvestorBiddingPhaseResolve
 * when it is constructed.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions {
    [Serializable]
    public class InvestorBiddingPhaseResolveAction : SXPActionBase
    {
        public InvestorBiddingPhaseResolveAction()
        {
            this.Type = ActionType.InvestorBiddingPhaseResolve;
        }
    }
}
