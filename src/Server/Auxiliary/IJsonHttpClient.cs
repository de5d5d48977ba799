using System;
using System.Collections.Generic;

namespace Server.Auxiliary {
    public interface IJsonHttpClient : IWaitWithTimeout {
        /// <summary>
        /// Each verb has a coroutine form with optional fields and a callback form whose error
        /// handler receives an int.
        /// </summary>
        int resultCode { get; }
        Dictionary<string, object> result { get; }
        bool hasGoodResult { get; }
        /// <summary>
        /// The body of the last reply as text, JSON or not; hasResult is false when it is empty.
        /// </summary>
        string textResult { get; }
        bool hasResult { get; }
        string errorDetails { get; }
        bool isConnectionError();
        Dictionary<string, object> getResult();

        ICoroutineInstruction get(string url, IEnumerable<KeyValuePair<string, string>> fields = null);
        ICoroutineInstruction post(string url, IEnumerable<KeyValuePair<string, string>> fields = null);
        void get(string url, IEnumerable<KeyValuePair<string, string>> fields, Action<Dictionary<string, object>> onHttpReply, Action<int> onError);
        void post(string url, IEnumerable<KeyValuePair<string, string>> fields, Action<Dictionary<string, object>> onHttpReply, Action<int> onError);
    }
}
