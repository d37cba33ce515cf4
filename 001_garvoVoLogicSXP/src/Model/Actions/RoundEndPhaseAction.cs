/*
 * Action tagged RoundEndPhase, adding no fields of its own.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class RoundEndPhaseAction : SXPActionBase
    {
        public RoundEndPhaseAction()
        {
            Type = ActionType.RoundEndPhase;
        }
    }
}
