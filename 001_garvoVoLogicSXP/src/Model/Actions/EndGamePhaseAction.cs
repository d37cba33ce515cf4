/*
 * Serializable action that carries only its Type, set to ActionType.EndGamePhase on construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions 
{
    [Serializable]
    public class EndGamePhaseAction : SXPActionBase
    {
        public EndGamePhaseAction()
        {
            this.Type = ActionType.EndGamePhase;
        }
    }
}
