// Stand-in for UnityEngine.Events (Unity engine): UnityAction and UnityEvent, a small working replacement. Not the real library.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Reactions bound "in the inspector" (through StandIn.Persistent) run before runtime listeners, as in Unity.
        private readonly List<Delegate> m_Persistent = new List<Delegate>();
        private readonly List<Delegate> m_Runtime = new List<Delegate>();

        internal void AddPersistent(Delegate call)
        {
            m_Persistent.Add(call);
        }

        internal void AddCall(Delegate call)
        {
            m_Runtime.Add(call);
        }

        internal void RemoveCall(Delegate call)
        {
            m_Runtime.RemoveAll(d => d.Target == call.Target && d.Method == call.Method);
        }

        // A snapshot, so listeners added or removed during Invoke take effect from the next Invoke.
        // Calls whose target is a destroyed Unity object are skipped.
        internal List<Delegate> Calls()
        {
            List<Delegate> calls = new List<Delegate>(m_Persistent.Count + m_Runtime.Count);
            calls.AddRange(m_Persistent);
            calls.AddRange(m_Runtime);
            calls.RemoveAll(d => d.Target is Object o && o == null);
            return calls;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in Calls())
            {
                if (call is UnityAction action)
                {
                    action();
                }
                else
                {
                    ((Action)call)();
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent()
        {
        }

        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls())
            {
                if (call is UnityAction<T0> action)
                {
                    action(arg0);
                }
                else
                {
                    ((Action<T0>)call)(arg0);
                }
            }
        }
    }

    /// <summary>
    /// Unlike Unity's two-argument UnityEvent, this one has no AddListener or RemoveListener, so
    /// its calls come only through AddPersistent.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate call in Calls())
            {
                ((Action<T0, T1>)call)(arg0, arg1);
            }
        }
    }
}
