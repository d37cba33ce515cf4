/*
 * Serializable action that carries only its Type, set to ActionType.MovementPhase on construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions {
    [Serializable]
    public class MovementPhaseAction : SXPActionBase
    {
        public MovementPhaseAction()
        {
            this.Type = ActionType.MovementPhase;
        }
    }
}
