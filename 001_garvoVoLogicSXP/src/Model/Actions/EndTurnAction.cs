/*
 * Action tagged EndTurn, with no fields beyond those of SXPActionBase.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class EndTurnAction : SXPActionBase
    {
        public EndTurnAction()
        {
            Type = ActionType.EndTurn;
        }
    }
}
