/*
 * Serializable action that carries only its Type, set to ActionType.InvestorPickingPhase on
 * construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions {
    [Serializable]
    public class InvestorPickingPhaseAction : SXPActionBase
    {
        public InvestorPickingPhaseAction()
        {
            this.Type = ActionType.InvestorPickingPhase;
        }
    }
}
