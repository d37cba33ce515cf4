/*
 * Action tagged PlayerSetupPhase, holding only the inherited base fields.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class PlayerSetupPhaseAction : SXPActionBase
    {
        public PlayerSetupPhaseAction()
        {
            Type = ActionType.PlayerSetupPhase;
        }
    }
}
