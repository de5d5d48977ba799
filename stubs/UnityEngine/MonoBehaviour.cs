// Part of the engine stand-in (stubs/UnityEngine): MonoBehaviour's life cycle, coroutines, Invoke and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _onEnabled, _started;

        // Awake once when first live, then OnEnable while enabled.
        internal void wake()
        {
            if (_destroyed || !gameObject.live) return;
            if (!_awoken)
            {
                _awoken = true;
                EngineLoop.addBehaviour(this);
                Messages.call(this, "Awake");
                if (_destroyed || !gameObject.live) return;
            }
            if (enabled && !_onEnabled)
            {
                _onEnabled = true;
                Messages.call(this, "OnEnable");
            }
        }

        internal void sleep()
        {
            if (!_onEnabled) { EngineLoop.stopCoroutines(this, null); return; }
            _onEnabled = false;
            if (!gameObject.live || _destroyed) EngineLoop.stopCoroutines(this, null);
            Messages.call(this, "OnDisable");
        }

        internal void refreshEnabled()
        {
            if (gameObject == null || !gameObject.live) return;
            if (enabled) wake();
            else if (_onEnabled) { _onEnabled = false; Messages.call(this, "OnDisable"); }
        }

        internal void tearDown()
        {
            if (_destroyed) return;
            if (_onEnabled) { _onEnabled = false; Messages.call(this, "OnDisable"); }
            EngineLoop.stopCoroutines(this, null);
            EngineLoop.cancelInvoke(this, null);
            _destroyed = true;
            if (_awoken) Messages.call(this, "OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObject == null || !gameObject.live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.startCoroutine(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            Coroutine c = StartCoroutine(routine);
            if (c != null) c._methodName = methodName;
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stop(); }
        public void StopCoroutine(IEnumerator routine) { EngineLoop.stopCoroutines(this, c => c.root == routine); }
        public void StopCoroutine(string methodName) { EngineLoop.stopCoroutines(this, c => c._methodName == methodName); }
        public void StopAllCoroutines() { EngineLoop.stopCoroutines(this, null); }

        public void Invoke(string methodName, float time) { EngineLoop.invoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.invoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineLoop.cancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { EngineLoop.cancelInvoke(this, methodName); }
        public bool IsInvoking() { return EngineLoop.isInvoking(this, null); }
        public bool IsInvoking(string methodName) { return EngineLoop.isInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    /// Finds and calls the engine's messages (Awake, Update, ...) by reflection.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> _cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (_cache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters) { found = m; break; }
                if (found != null) break;
            }
            _cache[key] = found;
            return found;
        }

        internal static bool has(object target, string name) { return find(target.GetType(), name, 0) != null; }

        /// Calls a message; exceptions are logged as the engine does, and the loop goes on.
        internal static object call(object target, string name, params object[] args)
        {
            MethodInfo m = find(target.GetType(), name, args.Length);
            if (m == null) return null;
            object result = invoke(target, m, args);
            // Any message that returns an IEnumerator is started as a coroutine here, including
            // Awake, OnEnable and Update. Unity does this for Start and some event messages, but
            // not for Awake or Update.
            if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.live) mb.StartCoroutine(routine);
            return result;
        }

        internal static object invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static bool send(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (Component c in go._components.ToArray())
            {
                if (!(c is MonoBehaviour) || !Object.alive(c)) continue;
                MethodInfo m = find(c.GetType(), name, 1) ?? find(c.GetType(), name, 0);
                if (m == null) continue;
                any = true;
                object result = invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : new object[0]);
                if (result is IEnumerator routine && go.live) ((MonoBehaviour)c).StartCoroutine(routine);
            }
            return any;
        }
    }
}
