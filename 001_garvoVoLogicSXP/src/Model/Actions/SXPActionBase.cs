/*
 * Base for the action classes. Type marks what an action is, and it stays at the enum default
 * unless a subclass constructor sets it. Preconditions and FollowUpActions start as empty lists,
 * so callers can add to them without null checks.
 */
using garvoVo.Logic.SXP.Model.Preconditions;
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.SXP.Model.Actions
{
    [Serializable]
    public class SXPActionBase
    {
        public ActionType Type { get; set; }
        public List<PreconditionBase> Preconditions { get; set; }

        public SXPActionBase()
        {
            this.Preconditions = new List<PreconditionBase>();
            this.FollowUpActions = new List<SXPActionBase>();
        }

        public List<SXPActionBase> FollowUpActions { get; set; }
        public Guid UndoPlayer { get; set; }
    }
}
