/*
 * Action tagged SelectInvestorPriority, with no fields beyond those of SXPActionBase.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class SelectInvestorPriorityAction : SXPActionBase
    {
        public SelectInvestorPriorityAction()
        {
            Type = ActionType.SelectInvestorPriority;
        }
    }
}
