// Stand-in for the Unity engine's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners
// (AddListener/RemoveAllListeners/Invoke); there are no inspector-wired listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        /// <summary>Calls every listener in the order added; an exception is logged and the next listener still runs.</summary>
        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
            {
                try { call(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in listeners.ToArray())
            {
                try { call(arg0); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
