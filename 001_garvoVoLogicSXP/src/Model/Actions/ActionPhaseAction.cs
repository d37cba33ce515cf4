/*
 * Serializable action that carries only its Type, set to ActionType.ActionPhase on construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions 
{
    [Serializable]
    public class ActionPhaseAction : SXPActionBase
    {
        public ActionPhaseAction()
        {
            this.Type = ActionType.ActionPhase;
        }
    }
}
