/*
 * Action tagged SellingPhase, adding no fields to SXPActionBase.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class SellingPhaseAction : SXPActionBase
    {
        public SellingPhaseAction()
        {
            Type = ActionType.SellingPhase;
        }
    }
}
