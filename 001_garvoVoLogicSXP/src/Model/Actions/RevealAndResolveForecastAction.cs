/*
 * Action tagged RevealAndResolveForecast. It also records a player, an Index and a Hidden flag,
 * and all three stay at their defaults until set.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class RevealAndResolveForecastAction : SXPActionBase
    {
        public RevealAndResolveForecastAction()
        {
            Type = ActionType.RevealAndResolveForecast;
        }

        public Guid PlayerId { get; set; }
        public int Index { get; set; }
        public bool Hidden { get; set; }
    }
}
