/*
 * Action tagged PlaceCommodityCards. It holds no cards itself, only the inherited base fields.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class PlaceCommodityCardsAction : SXPActionBase
    {
        public PlaceCommodityCardsAction()
        {
            Type = ActionType.PlaceCommodityCards;
        }
    }
}
