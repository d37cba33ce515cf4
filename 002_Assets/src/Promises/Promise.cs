using System;
using System.Collections.Generic;

namespace Promises {
	/// <summary>
	/// A result that comes later. It settles once, resolved or rejected; a callback added after it
	/// settled runs at once.
	/// </summary>
	public class Promise {
		private readonly List<Callback> callbacks = new List<Callback>();
		private bool settled;
		private bool resolved;
		private object value;

		protected void Settle(bool success, object result) {
			if (settled)
				return;
			settled = true;
			resolved = success;
			value = result;
			var pending = new List<Callback>(callbacks);
			callbacks.Clear();
			foreach (var callback in pending)
				Run(callback);
		}

		private protected void Add(Delegate del, Callback.Condition cond, bool returnValue) {
			var callback = new Callback(del, cond, returnValue);
			if (settled)
				Run(callback);
			else
				callbacks.Add(callback);
		}

		private void Run(Callback callback) {
			if ((callback.Cond == Callback.Condition.Success && !resolved) || (callback.Cond == Callback.Condition.Fail && resolved))
				return;
			if (callback.IsReturnValue)
				callback.Del.DynamicInvoke(value);
			else
				callback.Del.DynamicInvoke();
		}

		public Promise Done(Action callback) {
			Add(callback, Callback.Condition.Success, false);
			return this;
		}

		public Promise Fail(Action callback) {
			Add(callback, Callback.Condition.Fail, false);
			return this;
		}

		public Promise Always(Action callback) {
			Add(callback, Callback.Condition.Always, false);
			return this;
		}
	}

	/// <summary>
	/// A promise that hands its value to the callbacks, on success and on failure alike.
	/// </summary>
	public class Promise<T> : Promise {
		public Promise<T> Done(Action<T> callback) {
			Add(callback, Callback.Condition.Success, true);
			return this;
		}

		public new Promise<T> Done(Action callback) {
			base.Done(callback);
			return this;
		}

		public Promise<T> Fail(Action<T> callback) {
			Add(callback, Callback.Condition.Fail, true);
			return this;
		}

		public new Promise<T> Fail(Action callback) {
			base.Fail(callback);
			return this;
		}

		public new Promise<T> Always(Action callback) {
			base.Always(callback);
			return this;
		}
	}

	/// <summary>
	/// The side that settles a promise.
	/// </summary>
	public class Deferred<T> : Promise<T> {
		public void Resolve() {
			Settle(true, default(T));
		}

		public void Resolve(T result) {
			Settle(true, result);
		}

		public void Reject() {
			Settle(false, default(T));
		}

		public void Reject(T result) {
			Settle(false, result);
		}

		/// <summary>
		/// The message reaches the failure callbacks where the promise carries strings.
		/// </summary>
		public void Reject(string message) {
			Settle(false, message is T typed ? typed : default(T));
		}

		public Promise<T> Promise() {
			return this;
		}
	}
}
