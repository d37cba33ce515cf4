/*
 * Serializable action that carries only its Type, set to ActionType.DividendDeborah on
 * construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions 
{
    [Serializable]
    public class DividendDeborahAction : SXPActionBase
    {
        public DividendDeborahAction()
        {
            this.Type = ActionType.DividendDeborah;
        }
    }
}
