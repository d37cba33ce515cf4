/*
 * Action tagged MaverickMark, carrying nothing beyond the SXPActionBase fields.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class MaverickMarkAction : SXPActionBase
    {
        public MaverickMarkAction()
        {
            Type = ActionType.MaverickMark;
        }
    }
}
