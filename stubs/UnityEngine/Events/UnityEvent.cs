// Stand-in for the Unity engine's UnityEngine.Events: events with persistent listeners as the editor
// saves them (a target, a method name, an optional fixed argument), which Instantiate copies and points
// at the clone, then the listeners added by code, which it does not copy; Invoke runs them in that order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private List<Delegate> listeners = new List<Delegate>();

        /// <summary>A listener as the editor saves it: target.methodName(argument), or with the event's own arguments.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls.Count;
        }

        public Object GetPersistentTarget(int index)
        {
            return m_PersistentCalls[index].target;
        }

        public string GetPersistentMethodName(int index)
        {
            return m_PersistentCalls[index].methodName;
        }

        public object GetPersistentArgument(int index)
        {
            return m_PersistentCalls[index].argument;
        }

        public Delegate[] GetRuntimeListeners()
        {
            return listeners.ToArray();
        }

        /// <summary>Runs the persistent listeners whose target is alive: with the fixed argument if one is
        /// set, else with the event's arguments or none, as the method takes.</summary>
        protected void InvokePersistent(params object[] eventArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null)
                    continue;
                object[] args = call.argument != null ? new[] { call.argument } : eventArgs;
                MethodInfo method = Method(call, args) ?? Method(call, args = new object[0]);
                method.Invoke(call.target, method.GetParameters().Select((p, i) => i < args.Length ? args[i] : p.DefaultValue).ToArray());
            }
        }

        private static MethodInfo Method(PersistentCall call, object[] args)
        {
            return call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m => m.Name == call.methodName
                && m.GetParameters().Length >= args.Length && m.GetParameters().Count(p => !p.IsOptional) <= args.Length);
        }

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
            InvokePersistent();
            foreach (Delegate d in GetRuntimeListeners())
                ((UnityAction)d)();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (Delegate d in GetRuntimeListeners())
                ((UnityAction<T0>)d)(arg0);
        }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(arg0, arg1);
            foreach (Delegate d in GetRuntimeListeners())
                ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }
}
