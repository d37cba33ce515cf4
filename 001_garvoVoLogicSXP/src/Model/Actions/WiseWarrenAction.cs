/*
 * Action tagged WiseWarren, adding no fields to SXPActionBase.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class WiseWarrenAction : SXPActionBase
    {
        public WiseWarrenAction()
        {
            Type = ActionType.WiseWarren;
        }
    }
}
