/*
 * Serializable action that carries only its Type, set to ActionType.InformationPhase on
 * construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions 
{
    [Serializable]
    public class InformationPhaseAction : SXPActionBase
    {
        public InformationPhaseAction()
        {
            this.Type = ActionType.InformationPhase;
        }
    }
}
