/*
 * Serializable action that carries only its Type, set to ActionType.DemandPhase on construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions 
{
    [Serializable]
    public class DemandPhaseAction : SXPActionBase
    {
        public DemandPhaseAction()
        {
            this.Type = ActionType.DemandPhase;
        }
    }
}
