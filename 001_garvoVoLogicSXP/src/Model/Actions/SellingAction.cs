/*
 * Action tagged Selling, with nothing beyond the base fields.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class SellingAction : SXPActionBase
    {
        public SellingAction()
        {
            Type = ActionType.Selling;
        }
    }
}
