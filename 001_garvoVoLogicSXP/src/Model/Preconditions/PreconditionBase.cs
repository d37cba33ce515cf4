/*
 * Serializable base holding a precondition's Type and whether it is Unblocked.
 */
using System;

namespace garvoVo.Logic.SXP.Model.Preconditions
{
    [Serializable]
    public class PreconditionBase
    {
        public PreconditionType Type { get; set; }

        public bool Unblocked { get; set; }

        public PreconditionBase() { }
    }
}
