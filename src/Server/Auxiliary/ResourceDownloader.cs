/*
 * Downloads files over HTTP into writable storage on a background thread. addTask and
 * downloadFileAsync enqueue a request under a lock on _downloadQueue and start a worker thread
 * when none is active. The worker builds the URL from the lobby server address, base directory and
 * server file name, writes the file, and reports the server file name through onTaskDone or
 * onTaskFailed on the home thread. downloadFileAsync returns a DownloadState that listens to those
 * callbacks and becomes ready when a result for its file arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Common;
using Core;
using UnityEngine;

namespace Server.Auxiliary
{
	/// <summary>
	/// Downloads files from HTTP server.
	/// </summary>
	public class ResourceDownloader : IResourceDownloader
	{
		const string LogTag = "ResourceDownloader";
		ILog _log;
		ISettings _settings;
		IWritableStorage _writableStorage;
		IHomeThreadHelper _homeThread;
		Queue<ResourceDownloadInfo> _downloadQueue = new Queue<ResourceDownloadInfo>();
		Thread _thread;
		/// <summary>
		/// True while a worker thread runs or is about to run; set and cleared under the queue lock
		/// by addTaskCheckThread and worker, and cleared by Dispose to stop the loop.
		/// </summary>
		bool _active;

		public Action<string> onTaskDone { get; set; }
		public Action<string> onTaskFailed { get; set; }
		/// <summary>
		/// Shared by all async downloads: reset when one starts and set by any DownloadState whose
		/// file fails.
		/// </summary>
		public bool downloadAsyncFailed { get; set; }

		public ResourceDownloader(ILog log, ISettings settings, IWritableStorage writableStorage, IHomeThreadHelper homeThread)
		{
			_log = log;
			_settings = settings;
			_writableStorage = writableStorage;
			_homeThread = homeThread;
		}

		public void Dispose()
		{
			_active = false;
			// The worker calls Dispose when it ends, so the join is skipped on the worker thread
			// itself, where it would wait on itself forever.
			if (_thread != null && _thread.ThreadState == ThreadState.Running && _thread != Thread.CurrentThread)
			{
				_log.Log(LogTag, "Thread shutdown.");
				_thread.Join();
			}
		}

		public string makeUrl(string serverBaseDirectory, string fileNameOnServer, int version)
		{
			// No separator is added between the lobby server address and the base directory; e.g.
			// lobby "L/", base "res" and name "a.png" give "L/res/a.png".
			return string.Format("{0}{1}/{2}", _settings.serverConfiguration.lobbyServer, serverBaseDirectory, fileNameOnServer);
		}

		public string fileNameInStorage(string fileName)
		{
			return Path.Combine(_writableStorage.writablePath, fileName);
		}

		public bool fileExistsInStorage(string fileName)
		{
			var storagePath = fileNameInStorage(fileName);
			return File.Exists(storagePath);
		}

		public void addTask(string serverBaseDirectory, string fileNameOnServer, string fileNameOnClient, int version)
		{
			addTaskCheckThread(serverBaseDirectory, fileNameOnServer, fileNameOnClient, version);
		}

		public ICoroutineInstruction downloadFileAsync(string serverBaseDirectory, string fileNameOnServer, string fileNameOnClient, int version)
		{
			downloadAsyncFailed = false;
			// The state subscribes before the task is queued, so no result can arrive before its
			// handlers are attached.
			var state = new DownloadState(fileNameOnServer, this);
			var info = addTaskCheckThread(serverBaseDirectory, fileNameOnServer, fileNameOnClient, version);
			return state;
		}

		ResourceDownloadInfo addTaskCheckThread(string serverBaseDirectory, string fileNameOnServer, string fileNameOnClient, int version)
		{
			var info = new ResourceDownloadInfo(serverBaseDirectory, fileNameOnServer, fileNameOnClient, version);
			lock (_downloadQueue)
			{
				_downloadQueue.Enqueue(info);

				if (!_active)
				{
					_log.Log(LogTag, "Thread start.");
					_active = true;
					_thread = new Thread(new ParameterizedThreadStart(worker));
					_thread.Name = LogTag;
					_thread.Start();
				}
			}
			return info;
		}

		/// <summary>
		/// Runs on the background thread until the queue is empty, then clears _active, or until
		/// Dispose clears _active, then calls Dispose itself; the next addTask starts a new thread.
		/// </summary>
		void worker(object parameter)
		{
			while (_active)
			{
				Thread.Sleep(1);
				// This check lets the thread exit as soon as the queue is empty; _active is cleared
				// under the lock so that a concurrent addTask starts a new thread.
				lock (_downloadQueue)
				{
					if (_downloadQueue.Count == 0)
					{
						_active = false;
						return;
					}
				}
				ResourceDownloadInfo downloadInfo;
				lock (_downloadQueue)
				{
					// Checked again because the lock was released and taken again since the
					// previous check.
					if (_downloadQueue.Count == 0)
						continue;
					downloadInfo = _downloadQueue.Dequeue();
				}

				var sourceUrl = makeUrl(downloadInfo.serverBaseDirectory, downloadInfo.fileNameOnServer, downloadInfo.version);
				var fileNameHint = downloadInfo.fileNameOnServer;
				var fileNameOnClient = downloadInfo.fileNameOnClient;
				_log.LogFormat(LogTag, "Downloading '{0}' to '{1}'...", fileNameHint, fileNameOnClient);
				int statusCode;
				try
				{
					var target = fileNameInStorage(fileNameOnClient);
					// A client name that resolves outside storage, such as one climbing out with
					// "..", fails without any request being made.
					if (!isInsideStorage(target))
					{
						_log.LogErrorFormat(LogTag, "File '{0}' points outside of storage!", fileNameOnClient);
						invokeOnTaskFailed(fileNameHint);
						continue;
					}
					statusCode = downloadFile(sourceUrl, target);
				}
				catch (Exception e)
				{
					_log.LogErrorFormat(LogTag, "Error downloading file '{0}'!", fileNameHint);
					invokeOnTaskFailed(fileNameHint);
					continue;
				}

				// 0 means no HTTP status was obtained, e.g. a WebException without a response; any
				// status other than 200 also fails the task.
				if (statusCode == 0)
				{
					_log.LogErrorFormat(LogTag, "I/O error when downloading '{0}'!", fileNameHint);
					invokeOnTaskFailed(fileNameHint);
				}
				else if (statusCode != 200)
				{
					_log.LogErrorFormat(LogTag, "Error when downloading '{0}'! ({1})", fileNameHint, statusCode);
					invokeOnTaskFailed(fileNameHint);
				}
				else
				{
					_log.LogFormat(LogTag, "File '{0}' received.", fileNameOnClient);
					invokeOnTaskDone(fileNameHint);
				}
			}
			Dispose();
		}

		void invokeOnTaskDone(string fileNameOnServer)
		{
			if (onTaskDone != null)
			{
				_homeThread.execute(x =>
				{
					// Checked again on the home thread, since a handler can be removed between
					// posting and running, as DownloadState does after its first result.
					if (onTaskDone != null)
					{
						onTaskDone((string)x);
					}
				}, fileNameOnServer);
			}
		}
		void invokeOnTaskFailed(string fileNameOnServer)
		{
			if (onTaskFailed != null)
			{
				_homeThread.execute(x =>
				{
					if (onTaskFailed != null)
					{
						onTaskFailed((string)x);
					}
				}, fileNameOnServer);
			}
		}

		bool isInsideStorage(string path)
		{
			var basePath = _writableStorage.writablePath;
			// A trailing separator is added so a sibling folder sharing the prefix fails: with
			// base "/data", "/database/x" fails and "/data/x" passes. An empty base stands for the
			// current directory.
			var baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
			if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			{
				baseFull += Path.DirectorySeparatorChar;
			}
			return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.Ordinal);
		}

		static void createDirectoryForFile(string filePath)
		{
			var directory = Path.GetDirectoryName(filePath);
			Directory.CreateDirectory(directory);
		}

		int downloadFile(string sourceUrl, string target)
		{
			// The target directory is created before the request, even if the download then fails.
			createDirectoryForFile(target);

			WebRequest request = WebRequest.Create(sourceUrl);
			request.Method = "GET";
			int code = 0;
			try
			{
				// GetResponse throws WebException for error statuses, so such codes are read from
				// the exception's response below.
				var response = (HttpWebResponse) request.GetResponse();
				code = (int) response.StatusCode;
				if (code != 200)
				{
					response.Close();
					return code;
				}
				using (var inputStream = response.GetResponseStream())
				{
					// File.Create overwrites any existing file at the target.
					using (var outputStream = File.Create(target))
					{
						inputStream.copyStreamTo(outputStream);
					}
				}
			}
			catch (WebException webException)
			{
				var response = (HttpWebResponse)webException.Response;
				if (response != null)
				{
					code = (int) response.StatusCode;
					response.Close();
				}
			}
			return code;
		}

		/// <summary>
		/// Becomes ready on the first done or failed callback whose server file name matches, then
		/// unsubscribes; several states waiting on the same name all finish on that one result.
		/// </summary>
		class DownloadState : ICoroutineInstruction
		{
			public bool ready { get; private set; }
			readonly string _waitingForFile;
			readonly ResourceDownloader _downloader;

			public DownloadState(string waitingForFile, ResourceDownloader downloader)
			{
				_waitingForFile = waitingForFile;
				_downloader = downloader;
				_downloader.onTaskDone += onTaskDoneHandler;
				_downloader.onTaskFailed += onTaskFailedHandler;
			}

			void shutdown()
			{
				_downloader.onTaskDone -= onTaskDoneHandler;
				_downloader.onTaskFailed -= onTaskFailedHandler;
			}
			
			public void onTaskDoneHandler(string fileName)
			{
				if (_waitingForFile != fileName)
				{
					return;
				}
				ready = true;
				shutdown();
			}

			public void onTaskFailedHandler(string fileName)
			{
				if (_waitingForFile != fileName)
				{
					return;
				}
				ready = true;
				// The failure is recorded on the downloader, not on the state.
				_downloader.downloadAsyncFailed = true;
				shutdown();
			}
		}
	}

	/// <summary>
	/// One queued request, read by the worker to build the URL and the storage path.
	/// </summary>
	class ResourceDownloadInfo
	{
		public string serverBaseDirectory;
		public string fileNameOnServer;
		public string fileNameOnClient;
		public int version;

		public ResourceDownloadInfo(string serverBaseDirectory, string fileNameOnServer, string fileNameOnClient, int version)
		{
			this.fileNameOnClient = fileNameOnClient;
			this.fileNameOnServer = fileNameOnServer;
			this.serverBaseDirectory = serverBaseDirectory;
			this.version = version;
		}
	}
}
