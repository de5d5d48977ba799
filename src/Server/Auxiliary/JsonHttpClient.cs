/*
 * Sends GET or POST requests through IAsyncHttpClient and parses each reply into a dictionary. The
 * coroutine overloads store their state, so a caller can yield on the result and then read this
 * object's properties. The callback overloads report through onDone or onError instead. Both
 * styles write into the same properties, so those properties reflect the last request that
 * finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Server.Auxiliary {
	public class JsonHttpClient : IJsonHttpClient, ICoroutineInstruction {
		private const string LogTag = "JsonHttpClient";

		public JsonHttpClient(IHomeThreadHelper homeThread, IAsyncHttpClient httpClient, IJsonToDictionary serializer, ILog log) {
			_homeThread = homeThread;
			_httpClient = httpClient;
			_serializer = serializer;
			_log = log;
		}

		public int resultCode { get; private set; }
		public Dictionary<string, object> result { get; private set; }

		/// <summary>
		/// A 2xx status alone is not enough; the body must also have parsed.
		/// </summary>
		public bool hasGoodResult { get { return resultCode >= 200 && resultCode < 300 && result != null; } }

		public string textResult { get; private set; }
		public bool hasResult { get { return !string.IsNullOrEmpty(textResult); } }
		public string errorDetails { get; private set; }
		/// <summary>
		/// The last request ended without a 2xx reply; waitDone gives false then.
		/// </summary>
		public bool timeout { get { return resultCode < 200 || resultCode > 299; } }
		/// <summary>
		/// True before any coroutine-style request; the callback overloads never set _state.
		/// </summary>
		public bool ready { get { return _state == null || _state.ready; } }

		/// <summary>
		/// No HTTP status came back: the server could not be reached or did not answer in time.
		/// </summary>
		public bool isConnectionError() {
			return resultCode == 0;
		}

		public Dictionary<string, object> getResult() {
			return result;
		}

		public ICoroutineInstruction get(string url, IEnumerable<KeyValuePair<string, string>> fields = null) {
			return _state = _homeThread.executeCoroutine(send(true, url, fields));
		}

		public ICoroutineInstruction post(string url, IEnumerable<KeyValuePair<string, string>> fields = null) {
			return _state = _homeThread.executeCoroutine(send(false, url, fields));
		}

		public void get(string url, IEnumerable<KeyValuePair<string, string>> fields, Action<Dictionary<string, object>> onDone,
				Action<int> onError) {
			_homeThread.executeCoroutine(send(true, url, fields, onDone, onError));
		}

		public void post(string url, IEnumerable<KeyValuePair<string, string>> fields, Action<Dictionary<string, object>> onDone,
				Action<int> onError) {
			_homeThread.executeCoroutine(send(false, url, fields, onDone, onError));
		}

		private IEnumerator send(bool isGet, string url, IEnumerable<KeyValuePair<string, string>> fields, Action<Dictionary<string, object>> onDone = null, Action<int> onError = null) {
			// Null fields send no fields at all.
			AsyncHttpRequest request = AsyncHttpRequest.makeRequest(url, fields == null ? null : new Fields(fields), isGet);
			_log.LogFormat(LogTag, "URL: {0}\nBody:\n {1}", request.url, request.body);
			yield return _httpClient.sendAsync(request);
			resultCode = request.resultStatusCode;
			textResult = request.resultBody;
			// Example: a 404 with body "missing" gives "404 missing".
			errorDetails = string.Format("{0} {1}", resultCode, request.resultBody);
			_log.LogFormat(LogTag, "Result code: {0}\nBody: {1}", request.resultStatusCode, request.resultBody);
			// For a non-2xx status, a "code" field in a JSON body overrides the HTTP status passed
			// to onError; for example, 400 with {"code": 1002} gives onError(1002). A body that
			// fails to parse keeps the HTTP status.
			if (resultCode < 200 || resultCode > 299) {
				int serverCode = resultCode;
				string resultBody = request.resultBody;
				if (!string.IsNullOrEmpty(resultBody)) {
					try {
						result = _serializer.parse(request.resultBody);
						if (result.ContainsKey("code")) {
							serverCode = (int) result["code"];
						}
					} catch (Exception) {}
				}
				if (onError != null) {
					onError(serverCode);
				}
				yield break;
			}

			// A 2xx reply whose body fails to parse reports 0, the same value that
			// isConnectionError uses for no response.
			try {
				result = _serializer.parse(request.resultBody);
			} catch (Exception) {
				result = null;
				if (onError != null) {
					onError(0);
				}
				yield break;
			}

			if (onDone != null) {
				onDone(result);
			}
		}

		// Injects
		private readonly IHomeThreadHelper _homeThread;
		private readonly IAsyncHttpClient _httpClient;
		private readonly IJsonToDictionary _serializer;
		private readonly ILog _log;
		/// <summary>
		/// State of the most recent coroutine-style request, read by ready.
		/// </summary>
		private ICoroutineState _state;
	}
}
