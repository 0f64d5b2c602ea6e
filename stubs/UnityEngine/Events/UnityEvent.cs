// Stand-in for Unity's UnityEvent and UnityAction: listeners added in code or by the host are kept and invoked.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> m_Calls = new List<Delegate>();
        protected void Add(Delegate d) { if (d != null) m_Calls.Add(d); }
        /// <summary>
        /// Only the most recently added matching delegate is removed, while Unity removes every
        /// runtime listener with the same target and method.
        /// </summary>
        protected void Remove(Delegate d) { int i = m_Calls.LastIndexOf(d); if (i >= 0) m_Calls.RemoveAt(i); }
        public void RemoveAllListeners() => m_Calls.Clear();
        /// <summary>
        /// Always 0, because no listeners set in the Inspector exist here, while Unity returns the
        /// number of persistent listeners.
        /// </summary>
        public int GetPersistentEventCount() => 0;
        protected void Call<T>(Action<T> invoke) where T : Delegate { foreach (Delegate d in m_Calls.ToArray()) invoke((T)d); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Call<UnityAction>(a => a());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Call<UnityAction<T0>>(a => a(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Call<UnityAction<T0, T1>>(a => a(arg0, arg1));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Call<UnityAction<T0, T1, T2>>(a => a(arg0, arg1, arg2));
    }
}
