/*
 * Serializable action that carries only its Type, set to ActionType.InvestorBid on construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions {
    [Serializable]
    public class InvestorBidAction : SXPActionBase
    {
        public InvestorBidAction()
        {
            Type = ActionType.InvestorBid;
        }
    }
}
