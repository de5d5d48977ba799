/*
 * Declares a server client that wraps sends in UI blocking, with explicit begin and end block
 * calls, a pending-operation flag and access to the underlying server. In sendWithUIBlock, onError
 * is optional and filterResponse defaults to false.
 */
using System.Collections.Generic;
using Data.Server;

namespace Server.Auxiliary{
    public interface IClientWithUI {
        IServer connection { get; }
        bool pendingOperation { get; }

        void beginUIBlock();
        void endUIBlock();
        void sendWithUIBlock(SMBase message, System.Action<string, Dictionary<string, object>> onDone, System.Action<string> onError = null, bool filterResponse = false);
    }
}
