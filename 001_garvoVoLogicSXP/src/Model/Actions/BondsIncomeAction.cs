/*
 * Action tagged BondsIncome. Its constructor only sets Type.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class BondsIncomeAction : SXPActionBase
    {
        public BondsIncomeAction()
        {
            Type = ActionType.BondsIncome;
        }
    }
}
