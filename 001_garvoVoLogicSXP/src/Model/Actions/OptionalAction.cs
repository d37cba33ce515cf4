/*
 * Action tagged Optional, with no data of its own.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class OptionalAction : SXPActionBase
    {
        public OptionalAction()
        {
            Type = ActionType.Optional;
        }
    }
}
