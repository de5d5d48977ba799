/*
 * Downloads a set of files through an IResourceDownloader, skipping files whose local copy exists
 * and whose revision matches a local catalog stored in files.txt. download filters the requested
 * tasks into a pending list and queues them. Each done or failed callback removes one file from
 * that list, updates the catalog revision or records the failure, and reports progress, and onDone
 * fires when the list empties. In the shown code the catalog is loaded in the constructor and
 * written only by saveCurrentVersions. downloadAsync wraps a run in a one-shot signal.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Server.Auxiliary {
	public class BulkDownload : IBulkDownload, IDisposable {
		private const string LogTag = "BulkDownload";
		private const string CatalogFile = "files.txt";

		public BulkDownload(IResourceDownloader resourceDownloader, IHomeThreadHelper homeThread, IWritableStorage storage,
			Core.ISettings settings) {
			// Injects
			_resourceDownloader = resourceDownloader;
			_homeThread = homeThread;
			_storage = storage;
			_settings = settings;

			// Events
			_resourceDownloader.onTaskDone += onFileDownloadedHandler;
			_resourceDownloader.onTaskFailed += onFileFailedHandler;

			// Construct
			readVersions();
		}

		public List<string> filesWithError { get; private set; }
		public List<BulkDownloaderTask> versionsList { get { return _catalog; } }
		public Action onDone { get; set; }
		public Action<float> onProgress { get; set; }

		public void Dispose() {
			_resourceDownloader.onTaskDone -= onFileDownloadedHandler;
			_resourceDownloader.onTaskFailed -= onFileFailedHandler;
		}

		/// <summary>
		/// A missing, empty or unparseable catalog becomes an empty list, so any file already on
		/// disk is then fetched again unless its task revision is -1.
		/// </summary>
		private void readVersions() {
			_catalog = null;
			string jsonString = _storage.readText(CatalogFile);
			if (!string.IsNullOrEmpty(jsonString)) {
				try {
					_catalog = BulkDownloaderTaskParser.deserialize(jsonString);
				} catch (Exception) {
					_catalog = null;
				}
			}

			if (_catalog == null) {
				_catalog = new List<BulkDownloaderTask>();
			}
		}

		public void saveCurrentVersions(List<BulkDownloaderTask> currentFileVersions) {
			string resultJsonString = BulkDownloaderTaskParser.serialize(currentFileVersions);
			byte[] resultByteArray = Encoding.UTF8.GetBytes(resultJsonString);
			_storage.writeFile(CatalogFile, resultByteArray);
		}

		private static BulkDownloaderTask findTaskByName(List<BulkDownloaderTask> tasks, string name) {
			return tasks.Find(x => x.fileName == name);
		}

		/// <summary>
		/// Progress restarts at 0 and the error list is replaced, so filesWithError describes only
		/// the latest run.
		/// </summary>
		public void download(List<BulkDownloaderTask> filesToDownload, Dictionary<string, string> resourceFoldersFilter) {
			invokeOnProgress(0);
			filesWithError = new List<string>();
			lock (syncObject) {
				_filesList = new List<BulkDownloaderTask>();
				for (int i = 0; i < filesToDownload.Count; ++i) {
					BulkDownloaderTask task = filesToDownload[i];
					if (!shouldUpdate(task, resourceFoldersFilter)) {
						continue;
					}
					_filesList.Add(task);
				}

				_totalFiles = _filesList.Count;
				// With nothing to fetch, full progress and onDone are reported synchronously,
				// before download returns.
				if (_totalFiles == 0) {
					invokeOnProgress(1);
					invokeOnDone();
					return;
				}

				// Local paths come from the same folder filter that shouldUpdate used, so the file
				// checked and the file written match.
				for (int i = 0; i < _filesList.Count; i++) {
					BulkDownloaderTask task = _filesList[i];
					string localPath = TaskUtils.transformToLocalPath(task.fileName, resourceFoldersFilter);
					_resourceDownloader.addTask(task.serverBaseDirectory, task.fileName, localPath, task.fileRevision);
				}
			}
		}

		/// <summary>
		/// The waiter subscribes before download runs, so it also catches the synchronous onDone
		/// that fires when no file needs fetching.
		/// </summary>
		public ICoroutineInstruction downloadAsync(List<BulkDownloaderTask> filesToDownload,
			Dictionary<string, string> resourceFoldersFilter) {
			WaitForDone result = new WaitForDone(this);
			download(filesToDownload, resourceFoldersFilter);
			return result;
		}

		/// <summary>
		/// One-shot waiter: it signals on the first onDone after creation and then unsubscribes
		/// itself.
		/// </summary>
		private class WaitForDone : WaitForSignal {
			private BulkDownload _parent;

			public WaitForDone(BulkDownload parent) {
				_parent = parent;
				_parent.onDone += onDone;
			}

			public void shutdown() {
				_parent.onDone -= onDone;
			}

			public void onDone() {
				signal();
				shutdown();
			}
		}

		/// <summary>
		/// A file is fetched when it is missing locally or when its catalog revision differs from
		/// the task's; a file absent from the catalog counts as revision -1.
		/// </summary>
		private bool shouldUpdate(BulkDownloaderTask downloadTask, Dictionary<string, string> resourcesBaseFolders) {
			string pathInLocalStorage = TaskUtils.transformToLocalPath(downloadTask.fileName, resourcesBaseFolders);

			if (!_resourceDownloader.fileExistsInStorage(pathInLocalStorage)) {
				return true;
			}

			BulkDownloaderTask currentTask = findTaskByName(_catalog, downloadTask.fileName);
			int curRevision = currentTask == null ? -1 : currentTask.fileRevision;
			return curRevision != downloadTask.fileRevision;
		}

		/// <summary>
		/// Callbacks arriving with no run started, or for names not pending in this run, are
		/// ignored, so each file is counted only once.
		/// </summary>
		private void processIncomingFile(string fileNameOnServer, bool error) {
			lock (syncObject) {
				if (_filesList == null) {
					return;
				}

				BulkDownloaderTask task = findTaskByName(_filesList, fileNameOnServer);
				if (task == null) {
					return;
				}

				if (!error) {
					int revision = task.fileRevision;
					// The first successful download of a name adds a copy of its task to the
					// catalog; later successes only update the revision.
					BulkDownloaderTask newTask = findTaskByName(_catalog, fileNameOnServer);
					if (newTask == null) {
						newTask = new BulkDownloaderTask(task);
						_catalog.Add(newTask);
					}

					newTask.fileRevision = revision;
				} else {
					// A failed file gets no catalog entry, so shouldUpdate selects it again on the
					// next run.
					filesWithError.Add(fileNameOnServer);
				}

				_filesList.Remove(task);
			}

			updateProgress();
			if (_filesList.Count == 0) {
				invokeOnDone();
			}
		}

		private void onFileFailedHandler(string fileNameOnServer) {
			processIncomingFile(fileNameOnServer, true);
		}

		private void onFileDownloadedHandler(string fileNameOnServer) {
			processIncomingFile(fileNameOnServer, false);
		}

		private void updateProgress() {
			// Example: 4 files with 1 still pending gives (4 - 1) / 4 = 0.75.
			float totalPercent = (float) (_totalFiles - _filesList.Count) / _totalFiles;
			invokeOnProgress(totalPercent);
		}

		private void invokeOnDone() {
			if (onDone != null) {
				onDone();
			}
		}

		private void invokeOnProgress(float progress) {
			if (onProgress != null) {
				onProgress(progress);
			}
		}

		// Injects
		private readonly IResourceDownloader _resourceDownloader;
		private readonly IHomeThreadHelper _homeThread;
		private readonly IWritableStorage _storage;
		private readonly Core.ISettings _settings;

		/// <summary>
		/// Revisions of the files known to be on disk; _filesList holds the files still pending in
		/// the current run; _totalFiles is the size of that run.
		/// </summary>
		private List<BulkDownloaderTask> _catalog;
		private List<BulkDownloaderTask> _filesList;
		private int _totalFiles;

		/// <summary>
		/// Guards _filesList and _catalog across download and the downloader's callbacks.
		/// </summary>
		private object syncObject = new object();
	}
}
