/*
 * Action tagged PlaceSupplyCards. It holds no cards itself, only the inherited base fields.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class PlaceSupplyCardsAction : SXPActionBase
    {
        public PlaceSupplyCardsAction()
        {
            Type = ActionType.PlaceSupplyCards;
        }
    }
}
