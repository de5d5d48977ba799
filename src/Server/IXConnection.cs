/*
 * Declares a disposable connection to one server of a given ServerType; connect returns a bool.
 * Authentication takes a backend id, an auth string and an extra object, and restore and closeSync
 * act on the link. Data and errors arrive as dictionaries through events, alongside connect,
 * close, reconnect and authentication notices.
 */
using System;
using System.Collections.Generic;

namespace Server {
    public interface IXConnection : IDisposable {
        event Action onConnected;
        event Action onConnectionClosed;
        event Action onReconnect;
        event Action onAuthenticated;

        event Action<Dictionary<string, object>> onData;
        event Action<Dictionary<string, object>> onError;

        bool ready { get; }

        bool connect(string host, int port, ServerType type);
        void closeSync();
        void authenticate(string backendId, string connectAuth, object extra);
        void restore();
        void send(object message, bool isGroup = false);
    }
}
