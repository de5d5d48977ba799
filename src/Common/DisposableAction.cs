/*
 * Implements a two-argument event whose subscribers leave by disposing the token that subscribe
 * returns; Invoke calls the handlers in the order they subscribed.
 */
using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// An event whose subscription is dropped by disposing what subscribe returns.
    /// </summary>
    public abstract class DisposableEvent<T1, T2>
    {
        public abstract IDisposable subscribe(Action<T1, T2> handler);
    }

    public class DisposableAction<T1, T2> : DisposableEvent<T1, T2>
    {
        private readonly List<Action<T1, T2>> _handlers = new List<Action<T1, T2>>();

        public override IDisposable subscribe(Action<T1, T2> handler)
        {
            _handlers.Add(handler);
            // The token removes the first equal delegate, so a handler added twice needs two
            // disposes.
            return new Subscription(() => _handlers.Remove(handler));
        }

        public void Invoke(T1 first, T2 second)
        {
            // A snapshot lets handlers subscribe or dispose during Invoke; those changes take
            // effect from the next Invoke.
            foreach (var handler in _handlers.ToArray())
                handler(first, second);
        }

        private class Subscription : IDisposable
        {
            private Action _dispose;

            public Subscription(Action dispose)
            {
                _dispose = dispose;
            }

            public void Dispose()
            {
                if (_dispose != null)
                    _dispose();
                // Clearing the action makes a second Dispose do nothing, so it cannot remove
                // another equal handler.
                _dispose = null;
            }
        }
    }
}
