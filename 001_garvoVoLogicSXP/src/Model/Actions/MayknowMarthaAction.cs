/*
 * Action tagged MayknowMartha. It also records the target player and TargetIndex, the same fields
 * the May Know Martha request carries.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class MayknowMarthaAction : SXPActionBase
    {
        public Guid TargetPlayer { get; set; }
        public int TargetIndex { get; set; }

        public MayknowMarthaAction()
        {
            Type = ActionType.MayknowMartha;
        }
    }
}
