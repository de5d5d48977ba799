using System;
using System.Collections.Generic;

namespace Server.Auxiliary {
    public interface IJsonHttpClient {
        /// <summary>
        /// Each verb has a coroutine form with optional fields and a callback form whose error
        /// handler receives an int.
        /// </summary>
        int resultCode { get; }
        Dictionary<string, object> result { get; }
        bool hasGoodResult { get; }

        ICoroutineInstruction get(string url, IEnumerable<KeyValuePair<string, string>> fields = null);
        ICoroutineInstruction post(string url, IEnumerable<KeyValuePair<string, string>> fields = null);
        void get(string url, IEnumerable<KeyValuePair<string, string>> fields, Action<Dictionary<string, object>> onDone, Action<int> onError);
        void post(string url, IEnumerable<KeyValuePair<string, string>> fields, Action<Dictionary<string, object>> onDone, Action<int> onError);
    }
}
