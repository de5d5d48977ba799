/*
 * Runs work on the engine's main loop. Any thread may queue actions under a lock, and Update
 * drains them once per frame. executeCoroutine wraps a coroutine in run, which steps nested
 * enumerators itself and shares a State with the caller for cancellation and completion. clean
 * cancels everything at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// IHomeThreadHelper on the player loop: queued actions run in Update, coroutines run through
/// StartCoroutine, and a yielded ICoroutineInstruction is waited on until it is ready.
/// </summary>
public class HomeThreadHelper : MonoBehaviour, IHomeThreadHelper
{
    private const string LogTag = "HomeThreadHelper";

    private class State : ICoroutineState
    {
        public Action onDone;
        public bool finished;
        public bool canceled;

        public bool ready { get { return finished || canceled; } }

        public void cancel()
        {
            canceled = true;
        }
    }

    private readonly List<KeyValuePair<Action<object>, object>> _queue = new List<KeyValuePair<Action<object>, object>>();
    private readonly List<State> _running = new List<State>();

    void Awake()
    {
        // Keeps the helper, its queue and its running coroutines alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    public void execute(Action<object> action, object parameter = null)
    {
        lock (_queue)
            _queue.Add(new KeyValuePair<Action<object>, object>(action, parameter));
    }

    public ICoroutineState executeCoroutine(IEnumerator coroutine, Action onDone = null)
    {
        var state = new State { onDone = onDone };
        // Unlike the action queue, the running list is changed without a lock.
        _running.Add(state);
        StartCoroutine(run(coroutine, state));
        return state;
    }

    public void clean()
    {
        lock (_queue)
            _queue.Clear();
        // Canceled coroutines stop at their next step and never call onDone.
        foreach (var state in _running.ToArray())
            state.cancel();
        _running.Clear();
    }

    void Update()
    {
        KeyValuePair<Action<object>, object>[] actions;
        lock (_queue)
        {
            if (_queue.Count == 0)
                return;
            // Actions run outside the lock, so they can queue more work, which waits for the next
            // frame. A throwing action is logged and the remaining ones still run.
            actions = _queue.ToArray();
            _queue.Clear();
        }

        foreach (var action in actions)
        {
            try
            {
                action.Key(action.Value);
            }
            catch (Exception e)
            {
                Debug.LogError(LogTag + ": " + e);
            }
        }
    }

    /// <summary>
    /// Steps the coroutine and the enumerators it yields; other yielded values (null, the
    /// engine's wait objects) go to the engine.
    /// </summary>
    private IEnumerator run(IEnumerator coroutine, State state)
    {
        var stack = new Stack<IEnumerator>();
        stack.Push(coroutine);
        // The stack flattens nested enumerators into this one engine coroutine, so yielding a
        // child enumerator costs no extra frame.
        while (stack.Count > 0 && !state.canceled)
        {
            var top = stack.Peek();
            bool moved;
            try
            {
                moved = top.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(LogTag + ": " + e);
                // A throwing coroutine is abandoned. It is marked finished, but because
                // enumerators remain on the stack, onDone is skipped.
                break;
            }

            if (!moved)
            {
                stack.Pop();
                continue;
            }

            var current = top.Current;
            var instruction = current as ICoroutineInstruction;
            if (instruction != null)
            {
                // The instruction is polled once per frame; if it is already ready, stepping
                // continues in the same frame.
                while (!instruction.ready && !state.canceled)
                    yield return null;
            }
            else if (current is IEnumerator && !(current is CustomYieldInstruction))
                stack.Push((IEnumerator)current);
            else
                yield return current;
        }

        _running.Remove(state);
        if (state.canceled)
            yield break;
        state.finished = true;
        if (stack.Count == 0 && state.onDone != null)
            state.onDone();
    }
}
