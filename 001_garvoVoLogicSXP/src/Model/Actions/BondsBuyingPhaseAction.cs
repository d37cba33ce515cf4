/*
 * Serializable action that carries only its Type, set to ActionType.BondsBuyingPhase on
 * construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions {
    [Serializable]
    public class BondsBuyingPhaseAction : SXPActionBase
    {
        public BondsBuyingPhaseAction()
        {
            this.Type = ActionType.BondsBuyingPhase;
        }
    }
}
