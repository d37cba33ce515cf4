/*
 * Serializable action that carries only its Type, set to ActionType.ActionCard on construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions 
{
    [Serializable]
    public class ActionCardAction : SXPActionBase
    {
        public ActionCardAction()
        {
            this.Type = ActionType.ActionCard;
        }
    }
}
