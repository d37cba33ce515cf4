/*
 * Non-generic Deferred, which is simply a Deferred<object> with no typed result.
 */
namespace Promises {
	public class Deferred : Deferred<object> {
	}
}
