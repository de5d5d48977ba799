/*
 * Event dispatcher contract keyed by event name. Each event carries an optional object payload to
 * Action<object> handlers and can be raised through a plain or an immediate variant.
 */
using System;

namespace Core
{
    public interface IEventDispatcher
    {
        string logTag { get; set; }

        void executeEvent(string eventName, object parameter = null);
        void executeEventImmediately(string eventName, object parameter = null);

        IDisposable addEventListener(string eventName, Action<object> handler);

        void removeEventListener(string eventName, Action<object> handler);
    }
}
