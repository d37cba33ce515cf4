// Stand-in for the Unity engine's coroutine types: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame.
// The PlayerLoop resumes them; any other yielded value (null, 0 ...) waits for the next frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A running coroutine; yield it from another coroutine to wait until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Finished;
        internal object Waiting;        // what the routine yielded last
        internal float ResumeAt;        // for WaitForSeconds
        internal int LastStepFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            Stack.Push(routine);
        }
    }
}
