/*
 * Serializable action that carries only its Type, set to ActionType.BuyBonds on construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions 
{
    [Serializable]
    public class BuyBondsAction : SXPActionBase
    {
        public BuyBondsAction()
        {
            this.Type = ActionType.BuyBonds;
        }
    }
}
