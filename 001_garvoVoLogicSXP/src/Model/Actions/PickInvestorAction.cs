/*
 * Action tagged PickInvestor. It adds no fields to SXPActionBase.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class PickInvestorAction : SXPActionBase
    {
        public PickInvestorAction()
        {
            Type = ActionType.PickInvestor;
        }
    }
}
