// Part of the engine stand-in (stubs/UnityEngine): UnityEvent and UnityAction, the listeners UI components fire.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _calls = new List<Delegate>();

        protected void AddCall(Delegate call) { if (call != null) _calls.Add(call); }

        protected void RemoveCall(Delegate call) { _calls.RemoveAll(c => c.Equals(call)); }

        /// <summary>Removes the listeners added from code (the persistent ones stay, as a prefab's Inspector wired them).</summary>
        public void RemoveAllListeners() { _calls.Clear(); }

        /// <summary>A listener added or removed while the event runs takes effect from the next Invoke.</summary>
        protected Delegate[] Calls() { return _calls.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>A call that a prefab's Inspector wires: the object and its method's name. A copy of the prefab
        /// (Instantiate) calls the method on its own copy of the object.</summary>
        [Serializable]
        internal class PersistentCall { public Object target; public string methodName; }

        private readonly List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        internal void AddPersistentListener(Object target, string methodName) { _persistentCalls.Add(new PersistentCall { target = target, methodName = methodName }); }
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke()
        {
            foreach (var p in _persistentCalls.ToArray()) Messages.call(p.target, p.methodName);
            foreach (var c in Calls()) ((UnityAction)c)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { foreach (var c in Calls()) ((UnityAction<T0>)c)(arg0); }
    }
}
