/*
 * Pairs a delegate with the condition it applies under (always, on success or on fail) and a
 * return-value flag, all set only in the constructor.
 */
using System;

namespace Promises {
	internal class Callback {

		public enum Condition {
			Always,
			Success,
			Fail
		}

		public Callback(Delegate del, Condition cond, bool returnValue) {
			Del = del;
			Cond = cond;
			IsReturnValue = returnValue;
		}

		public bool IsReturnValue { get; private set; }

		public Delegate Del { get; private set; }

		public Condition Cond { get; private set; }
	}



	
}
