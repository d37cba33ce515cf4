/*
 * Serializable action typed ActionType.CleverChanda on construction, carrying a stock to upgrade,
 * a stock to discard and the DiscardFromSplit flag.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions 
{
    [Serializable]
    public class CleverChandaAction : SXPActionBase
    {
        public CleverChandaAction()
        {
            this.Type = ActionType.CleverChanda;
        }

        public StockType StockToUpgrade { get; set; }
        public StockType StockToDiscard { get; set; }
        public bool DiscardFromSplit { get; set; }
    }
}
