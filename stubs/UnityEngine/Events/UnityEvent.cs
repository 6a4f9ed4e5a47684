// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents with runtime listeners and the persistent
// calls read from data (a target object, a method name and an optional argument).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        internal class PersistentCall
        {
            public Object target;
            public string method;
            [SerializeReference]
            public object argument;
        }

        [SerializeField]
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized]
        internal readonly List<Delegate> listeners = new List<Delegate>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public string GetPersistentMethodName(int index) => m_PersistentCalls[index].method;
        public Object GetPersistentTarget(int index) => m_PersistentCalls[index].target;

        public void RemoveAllListeners() => listeners.Clear();

        internal void Call(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                CallPersistent(call, args);
            }
            foreach (Delegate d in listeners.ToArray())
            {
                d.DynamicInvoke(args);
            }
        }

        static void CallPersistent(PersistentCall call, object[] args)
        {
            if (call.target == null)
            {
                return;
            }
            object target = call.target;
            MethodInfo m = FindMethod(target.GetType(), call.method);
            if (m == null && target is GameObject go)
            {
                foreach (Component c in go.components)
                {
                    m = FindMethod(c.GetType(), call.method);
                    if (m != null)
                    {
                        target = c;
                        break;
                    }
                }
            }
            if (m == null)
            {
                PropertyInfo p = target.GetType().GetProperty(call.method);
                if (p != null && call.argument != null)
                {
                    p.SetValue(target, Convert.ChangeType(call.argument, p.PropertyType));
                    return;
                }
                Debug.LogError("UnityEvent: no method " + call.method + " on " + call.target);
                return;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] callArgs = ps.Length == 0 ? null
                : call.argument != null ? new[] { ps[0].ParameterType.IsInstanceOfType(call.argument) ? call.argument : Convert.ChangeType(call.argument, ps[0].ParameterType) }
                : args.Take(ps.Length).ToArray();
            m.Invoke(target, callArgs);
        }

        static MethodInfo FindMethod(Type t, string name) =>
            t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() => Call();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) => Call(arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Call(arg0, arg1);
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Call(arg0, arg1, arg2);
    }
}
