// Stand-in for the Unity engine's UnityEngine.Events: events whose listeners are added by code and
// run in order on Invoke. Listeners live in a private field, so Instantiate does not copy them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        private List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate listener)
        {
            if (listener != null)
                listeners.Add(listener);
        }

        protected void Remove(Delegate listener)
        {
            int index = listeners.LastIndexOf(listener);
            if (index >= 0)
                listeners.RemoveAt(index);
        }

        protected Delegate[] Current()
        {
            return listeners.ToArray();
        }

        public int ListenerCount
        {
            get { return listeners.Count; }
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in Current())
                ((UnityAction)d)();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Current())
                ((UnityAction<T0>)d)(arg0);
        }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Current())
                ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }
}
