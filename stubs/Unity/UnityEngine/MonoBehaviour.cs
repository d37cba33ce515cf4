// Stand-in for the Unity engine's MonoBehaviour: the script base whose messages (Awake, OnEnable, Start, Update,
// OnDisable, OnDestroy) the PlayerLoop calls by name, and which runs coroutines.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;      // Awake was called
        internal bool started;     // Start was called
        internal bool live;        // OnEnable was called and OnDisable not since

        internal override void AfterClone()
        {
            base.AfterClone();
            awoken = started = live = false;
        }

        /// <summary>Runs the routine up to its first yield now, then resumes it each frame of the PlayerLoop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new System.ArgumentNullException(nameof(routine));
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine);
        }
    }
}
