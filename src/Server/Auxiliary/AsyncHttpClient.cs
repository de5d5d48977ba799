/*
 * Runs an AsyncHttpRequest as a coroutine on the helper's home thread through UnityWebRequest. It
 * polls once per frame until the request finishes or 15 seconds pass. It then writes the status
 * and body back into the request object and finally invokes the request's callback.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine.Networking;

namespace Server.Auxiliary {
	public class AsyncHttpClient : IAsyncHttpClient {
		/// <summary>
		/// Seconds of wall-clock time that the coroutine waits before giving up.
		/// </summary>
		private const int Timeout = 15;

		private readonly IHomeThreadHelper _homeThreadHelper;

		public AsyncHttpClient(IHomeThreadHelper homeThreadHelper) {
			_homeThreadHelper = homeThreadHelper;
		}

		public ICoroutineInstruction sendAsync(AsyncHttpRequest request) {
			return _homeThreadHelper.executeCoroutine(httpRequest(request));
		}

		private IEnumerator httpRequest(AsyncHttpRequest request) {
			int statusCode = 0;
			string body = string.Empty;
			
			using (UnityWebRequest httpWebRequest = new UnityWebRequest(request.url)) {
				httpWebRequest.method = request.method.ToString();

				if (request.method == AsyncHttpRequest.Method.POST) {
					// A POST body is sent as UTF-8 bytes labelled as form-encoded; other methods
					// send no body.
					UTF8Encoding encoding = new UTF8Encoding();	
					byte[] dataBytes = encoding.GetBytes (request.body);
					httpWebRequest.uploadHandler = new UploadHandlerRaw(dataBytes);
					httpWebRequest.uploadHandler.contentType = "application/x-www-form-urlencoded";
				}
				
				// These headers ask intermediaries and the server not to answer from a cache.
				httpWebRequest.SetRequestHeader("Cache-Control", "max-age=0, no-cache, no-store");
				httpWebRequest.SetRequestHeader("Pragma", "no-cache");
				
				httpWebRequest.downloadHandler = new DownloadHandlerBuffer();
				httpWebRequest.Send();

				// The deadline is measured in wall-clock time from the send, not in frames.
				DateTime timeout = DateTime.Now.AddSeconds(Timeout);
				while (!httpWebRequest.isDone && DateTime.Now < timeout) {
					yield return null;
				}

				statusCode = (int) httpWebRequest.responseCode;
				// On timeout the body is replaced by a fixed message while the status is still
				// read from the request; leaving the using block then disposes the request.
				body = DateTime.Now < timeout ? httpWebRequest.downloadHandler.text : "The request has timed out";
			
				request.resultBody = body;
				request.resultStatusCode = statusCode;
			}
			
			// The callback runs after disposal and receives the same values already stored in the
			// request.
			if (request.callback != null) {
				request.callback(request, statusCode, body);
			}
		}
	}
}
