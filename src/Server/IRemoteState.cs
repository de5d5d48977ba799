namespace Server {
    public interface IRemoteState {
        /// <summary>
        /// Two connect overloads: one host-with-port string, or host and port passed separately.
        /// </summary>
        void connect(string hostWithPort);
        void connect(string host, int port);
        void shutdown();
        /// <summary>
        /// Tells the tool which user, on which server path, this client plays.
        /// </summary>
        void monitor(string userId, string path);
    }
}
