/*
 * Fetches a task list from a URL as a coroutine and parses it according to which configured URL it
 * matches. A match on the resource revisions URL fills versionsResult, and a match on the resource
 * checksums URL fills checksumsResult. Any other URL is fetched, but its body is not stored.
 * Callers can detect a failure only by inspecting these properties afterwards.
 */
using System.Collections;
using System.Collections.Generic;

namespace Server.Auxiliary {
	public class BulkDownloadTaskDownloader : IBulkDownloadTaskDownloader {
		private const string LogTag = "BulkDownloadTaskDownloader";

		public BulkDownloadTaskDownloader(Core.ISettings settings, Platform.IPlatformStuff platform, IAsyncHttpClient httpClient,
				IHomeThreadHelper homeThread) {
			_settings = settings;
			_httpClient = httpClient;
			_homeThread = homeThread;
			_currentLocale = platform.getDefaultLocale();
		}

		public List<BulkDownloaderTask> versionsResult { get; private set; }
		public List<ResourceVerifierTask> checksumsResult { get; private set; }

		public ICoroutineInstruction downloadTaskAsync(string remoteTaskUrl) {
			return _homeThread.executeCoroutine(downloadTaskAsyncCoroutine(remoteTaskUrl));
		}

		private IEnumerator downloadTaskAsyncCoroutine(string remoteTaskUrl) {
			// A GET with no fields, as in the way JsonHttpClient builds its requests.
			AsyncHttpRequest request = AsyncHttpRequest.makeRequest(remoteTaskUrl, null, true);
			yield return _httpClient.sendAsync(request);
			// Only a 200 status is accepted; any other status leaves both results as they were.
			if (request.resultStatusCode != 200) {
				yield break;
			}

			// The URL is matched against the settings by exact string equality.
			if (remoteTaskUrl == _settings.serverConfiguration.resourceRevisions) {
				try {
					// A parse exception is turned into null, so a bad body shows up as a null
					// versionsResult.
					versionsResult = BulkDownloaderTaskParser.deserialize(request.resultBody);
				} catch (System.Exception) {
					versionsResult = null;
				}
				if (versionsResult == null) {
					yield break;
				}
			} else if (remoteTaskUrl == _settings.serverConfiguration.resourceChecksums) {
				// Parse failures here are not caught in this method; a null result means the
				// checksums list was not produced.
				checksumsResult = ResourceVerifierTaskParser.deserialize(_settings, request.resultBody);
				if (checksumsResult == null) {
					yield break;
				}
			}
		}

		private readonly Core.ISettings _settings;
		private readonly IAsyncHttpClient _httpClient;
		private readonly IHomeThreadHelper _homeThread;
		private string _currentLocale;
	}
}
