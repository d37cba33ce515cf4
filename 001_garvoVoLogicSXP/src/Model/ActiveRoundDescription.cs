/*
 * Tracks the round's pending work: one action to complete, a queue of further actions and reply
 * values of three kinds. Clear empties the pending work, and ValueCopy fills another instance so
 * that it gets lists of its own.
 */
using garvoVo.Logic.SXP.Model.Actions;
using System;
using System.Collections.Generic;

namespace garvoVo.Logic.SXP.Model
{
    [Serializable]
    public class ActiveRoundDescription
    {
        public SXPActionBase ActionToComplete { get; set; }

        public List<SXPActionBase> EnqueuedActions { get; set; }

        public ReplyType ReplyType { get; set; }

        public int IntegerReply { get; set; }

        public bool BoolReply { get; set; }

        public List<int> IntergerListReply { get; set; }

        /// <summary>
        /// Both lists start empty rather than null, so Clear and ValueCopy can run on a fresh
        /// instance.
        /// </summary>
        public ActiveRoundDescription()
        {
            this.EnqueuedActions = new List<SXPActionBase>();
            this.IntergerListReply = new List<int>();
        }

        /// <summary>
        /// Only the pending action and the queue are reset; ReplyType and the three reply values
        /// keep what they held.
        /// </summary>
        public void Clear()
        {
            this.ActionToComplete = null;
            this.EnqueuedActions.Clear();
        }

        /// <summary>
        /// Writes into the given target instead of returning a new one. The queue and integer list
        /// become new lists, but the action objects in them, and ActionToComplete, are the same
        /// objects as in the source.
        /// </summary>
        public void ValueCopy(ActiveRoundDescription copy)
        {            
            copy.ActionToComplete = this.ActionToComplete;
            copy.EnqueuedActions = new List<SXPActionBase>(this.EnqueuedActions);
            copy.ReplyType = this.ReplyType;
            copy.IntegerReply = this.IntegerReply;
            copy.BoolReply = this.BoolReply;

            // When the source list is null, the target keeps whatever list it already had.
            if (IntergerListReply != null)
                copy.IntergerListReply = new List<int>(this.IntergerListReply);
        }
    }
}
