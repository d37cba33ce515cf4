/*
 * Serializable action that carries only its Type, set to ActionType.CommoditySupplyPhase on
 * construction.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions 
{
    [Serializable]
    public class CommoditySupplyPhaseAction : SXPActionBase
    {
        public CommoditySupplyPhaseAction()
        {
            this.Type = ActionType.CommoditySupplyPhase;
        }
    }
}
