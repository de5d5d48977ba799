using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameGUI
{
    /// <summary>
    /// Animator helpers. An animator takes states and parameters only once it is initialized (its
    /// object active), so work for one that is not yet is kept until it is; reset drops what is
    /// kept, e.g. on a restart.
    /// </summary>
    public static class AnimatorSync
    {
        private static readonly List<KeyValuePair<Animator, Action>> _waiting = new List<KeyValuePair<Animator, Action>>();
        private static ICoroutineState _waiter;

        public static void reset()
        {
            _waiting.Clear();
            if (_waiter != null)
            {
                _waiter.cancel();
                _waiter = null;
            }
        }

        /// <summary>
        /// Runs the action now if the animator is initialized, else on the first frame it is; an
        /// animator destroyed before that drops it.
        /// </summary>
        public static void onReady(this Animator animator, Action action)
        {
            if (animator.isInitialized)
            {
                action();
                return;
            }
            _waiting.Add(new KeyValuePair<Animator, Action>(animator, action));
            if (_waiter == null)
                _waiter = TheGame.ioc.getClass<IHomeThreadHelper>().executeCoroutine(waitReady());
        }

        /// <summary>
        /// Puts the target in the state the source plays on the layer, at the same point of it, so
        /// both beat together; with states named, only when the source plays one of them.
        /// </summary>
        public static void sync(this Animator target, Animator source, int layer, params string[] states)
        {
            target.onReady(() =>
            {
                var state = source.GetCurrentAnimatorStateInfo(layer);
                if (states.Length > 0 && Array.FindIndex(states, state.IsName) < 0)
                    return;
                target.Play(state.shortNameHash, layer, state.normalizedTime);
            });
        }

        /// <summary>
        /// Jumps to the start of the state, without a transition.
        /// </summary>
        public static void forceState(this Animator animator, string state)
        {
            animator.onReady(() => animator.Play(state, -1, 0f));
        }

        private static IEnumerator waitReady()
        {
            while (_waiting.Count > 0)
            {
                yield return null;
                for (int i = 0; i < _waiting.Count; i++)
                {
                    var waiting = _waiting[i];
                    if (waiting.Key != null && !waiting.Key.isInitialized)
                        continue;
                    _waiting.RemoveAt(i--);
                    if (waiting.Key != null)
                        waiting.Value();
                }
            }
            _waiter = null;
        }
    }
}
