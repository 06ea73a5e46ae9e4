// Stand-in for UnityEngine.Events' UnityAction and UnityEvent (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _calls = new List<Delegate>();

        protected void Add(Delegate call)
        {
            _calls.Add(call);
        }

        protected void Remove(Delegate call)
        {
            // Drops only the first matching listener from the list, while Unity's RemoveListener
            // removes every runtime listener with the same target and method.
            _calls.Remove(call);
        }

        // Listeners as they were when Invoke began.
        protected IEnumerable<T> Calls<T>() where T : Delegate
        {
            foreach (var call in _calls.ToArray())
            {
                yield return (T)call;
            }
        }

        public void RemoveAllListeners()
        {
            _calls.Clear();
        }
    }

    /// <summary>
    /// This stub's UnityEvent has no RemoveListener, unlike Unity's, so a listener added here stays
    /// until RemoveAllListeners.
    /// </summary>
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void Invoke()
        {
            foreach (var call in Calls<UnityAction>()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls<UnityAction<T0>>()) call(arg0);
        }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in Calls<UnityAction<T0, T1>>()) call(arg0, arg1);
        }
    }

    /// <summary>
    /// The four-argument event here has no RemoveListener either, unlike Unity's.
    /// </summary>
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => Add(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (var call in Calls<UnityAction<T0, T1, T2, T3>>()) call(arg0, arg1, arg2, arg3);
        }
    }
}
