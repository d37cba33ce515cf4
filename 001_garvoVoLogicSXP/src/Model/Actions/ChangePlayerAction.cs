/*
 * Action for a change of player. NewPlayer is left for the creator to assign.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class ChangePlayerAction : SXPActionBase
    {
        public ChangePlayerAction()
        {
            Type = ActionType.ChangePlayer;
        }

        public Guid NewPlayer { get; set; }
    }
}
