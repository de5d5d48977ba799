/*
 * Event name strings for connection and server traffic, in the string-keyed form that
 * IEventDispatcher events use.
 */
namespace Data.Server
{
    public static class XEvent
    {
        public const string AuthenticationDone = "XConnection.AuthenticationDone";
        public const string AuthenticationFailed = "XConnection.AuthenticationFailed";
        public const string ConnectionRestored = "XConnection.ConnectionRestored";
        public const string ServerData = "XConnection.Data";
        public const string ServerError = "XConnection.Error";
        /// <summary>
        /// The first five names carry the XConnection prefix, and these last three carry
        /// PiratesServer.
        /// </summary>
        public const string ServerConnected = "PiratesServer.Connected";
        public const string ServerConnectionError = "PiratesServer.ConnectionError";
        public const string ServerConnectionClosed = "PiratesServer.ConnectionClosed";
    }
}
