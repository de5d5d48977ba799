using System;

namespace Server {
    /// <summary>
    /// Object that isolates network errors handling and can
    /// transparently transfer data from peer.
    /// Single instance should handle connection made once (at creation) and
    /// try to recover if some network errors appear.
    /// Should ensure that 'onClosed' event will be sent at most once.
    /// </summary>
    public interface INetworkClient {
        /// <summary>
        /// Every event passes the client itself first, so one handler can serve several clients.
        /// </summary>
        event Action<INetworkClient> onConnected;
        event Action<INetworkClient, string> onConnectionError;
        event Action<INetworkClient, byte[]> onReceived;
        event Action<INetworkClient> onSent;
        /// <summary>
        /// Per the contract above, subscribers can rely on this firing at most once per instance.
        /// </summary>
        event Action<INetworkClient> onClosed;
        int sendTimeout { get; set; }
        bool isConnected { get; }

        /// <summary>
        /// Returns a bool. The connection is meant to be made once per instance, at creation.
        /// </summary>
        bool connect(string host, int port);
        void send(byte[] data);
        /// <summary>
        /// Close connection, releasing native object
        /// Can be ignored if method 'closeSync' is used
        /// </summary>
        void close();
        /// <summary>
        /// Close connection, releasing native object
        /// Should be used to ensure that native object is released.
        /// It's proper use is on app quit or in editor.
        /// Otherwise useless object may wait for it's callbacks for too long.
        /// </summary>
        void closeSync();
    }
}
