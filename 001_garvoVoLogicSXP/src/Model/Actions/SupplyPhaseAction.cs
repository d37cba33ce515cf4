/*
 * Action tagged SupplyPhase, adding no fields to SXPActionBase.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class SupplyPhaseAction : SXPActionBase
    {
        public SupplyPhaseAction()
        {
            Type = ActionType.SupplyPhase;
        }
    }
}
