/*
 * Declares the client's server facade: social authentication, lobby path and credentials,
 * connecting, closing and shutting down, and ping requests. Messages can be sent without a
 * callback, as a waitable instruction, with callbacks or in an important form. Events report
 * connection changes per ServerType and incoming data.
 */
using System;
using System.Collections.Generic;
using Data.Server;
using Server.Rpc;

namespace Server {
    public interface IServer {
        event Action<ServerType> onConnected;
        event Action<ServerType> onConnectionClose;
        event Action<bool, string> connectionStateCallback;
        event Action<string, Dictionary<string, object>> onData;
        event Action<string, Dictionary<string, object>> onBeforeData;
        event Action onDispatched;

        string userId { get; }
        string authToken { get; }

        void socialAuthentication(Action<SocialApplication> onDone, Action<string> onError);
        void socialApplication(Action<SocialApplication> onDone, Action<string> onError);
        /// <summary>
        /// The lobby path the servers' addresses are asked under; empty gives the default.
        /// </summary>
        void reconnectPath(string path);
        int connectionTimeout { get; set; }
        void requestPing();
        /// <summary>
        /// Signs every server in with the credentials and connects them.
        /// </summary>
        void authenticate(XConnection.CredentialsInfo credentials);
        void connect();
        void close();
        void shutdown();
        void sendMessage(SMBase message);
        ICoroutineInstruction sendMessageWait(SMBase message);
        /// <summary>
        /// filterResponse defaults to false and checkSlowConnection defaults to true; the answer
        /// arrives as a single ServerAnswer.
        /// </summary>
        void sendMessage(SMBase message, Action<ServerAnswer> callback, bool filterResponse = false, bool checkSlowConnection = true);
        /// <summary>
        /// The reply comes to target split into a string and a dictionary, with a separate
        /// onServerError callback.
        /// </summary>
        void sendMessage(SMBase message, Action<string, Dictionary<string, object>> target, Action<string> onServerError, bool filterResponse = false);
        /// <summary>
        /// Within this interface, this is the only send that takes an onSlow callback alongside
        /// onDone.
        /// </summary>
        void sendImportantMessage(SMBase message, Action onSlow, Action onDone);
        void sendImportantMessage(SMBase message);
        bool isMainServerActive();
        /// <summary>
        /// Takes a ServerType, so Game and Chat can be asked about separately; isMainServerActive
        /// takes no type.
        /// </summary>
        bool isServerActive(ServerType type);
    }
}
