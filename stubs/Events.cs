// Stand-in for the Unity engine (UnityEngine.Events): actions and events with listeners added from
// code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate call)
        {
            listeners.Add(call);
        }

        protected void Remove(Delegate call)
        {
            // Only the first equal listener is removed, so a listener added twice still runs once;
            // Unity's RemoveListener takes out every matching call.
            int i = listeners.FindIndex(l => l.Equals(call));
            if (i >= 0)
            {
                listeners.RemoveAt(i);
            }
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        /// <summary>
        /// The listeners as they were when the event was raised.
        /// </summary>
        protected Delegate[] Calls() => listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in Calls())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls())
            {
                call(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Calls())
            {
                call(arg0, arg1);
            }
        }
    }
}
