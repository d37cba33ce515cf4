/*
 * Action tagged DemandPhaseResolve, carrying nothing beyond the SXPActionBase fields.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class DemandPhaseResolveAction : SXPActionBase
    {
        public DemandPhaseResolveAction()
        {
            Type = ActionType.DemandPhaseResolve;
        }
    }
}
