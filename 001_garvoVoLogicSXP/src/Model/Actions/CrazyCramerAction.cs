/*
 * Serializable action typed ActionType.CrazyCramer on construction, carrying the stock to move and
 * whether MoveUp is set.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions 
{
    [Serializable]
    public class CrazyCramerAction : SXPActionBase
    {
        public CrazyCramerAction()
        {
            this.Type = ActionType.CrazyCramer;
        }

        public StockType StockToMove { get; set; }

        public bool MoveUp { get; set; }
    }
}
