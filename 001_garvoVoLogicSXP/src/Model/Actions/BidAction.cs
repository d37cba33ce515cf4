/*
 * Serializable action carrying only its Type, set to ActionType.Bid when constructed.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions 
{
    [Serializable]
    public class BidAction : SXPActionBase
    {
        public BidAction()
        {
            this.Type = ActionType.Bid;
        }
    }
}
