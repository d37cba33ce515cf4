/*
 * Serializable action that carries only its Type, set to ActionType.NewRound on construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions 
{
    [Serializable]
    public class NewRoundAction : SXPActionBase
    {
        public NewRoundAction()
        {
            this.Type = ActionType.NewRound;
        }
    }
}
