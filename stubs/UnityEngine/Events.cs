// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction; listeners added at run time or by the host as a scene would.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase<D> where D : Delegate
    {
        internal readonly List<D> m_Calls = new List<D>();

        public void AddListener(D call) { m_Calls.Add(call); }
        public void RemoveListener(D call) { m_Calls.RemoveAll(c => c == call); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (UnityAction c in m_Calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in m_Calls.ToArray()) c(arg0); }
    }
}
