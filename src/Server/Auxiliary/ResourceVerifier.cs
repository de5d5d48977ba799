using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.Networking;

namespace Server.Auxiliary
{
    /// <summary>
    /// IResourceVerifier over BulkDownload: the local files are checked against the server's
    /// checksums; when some fail, the sources' archive (dict.zip) is fetched and unpacked over them.
    /// Files of the filter's folder and of the settings' resource folders whose checksum still fails,
    /// or whose revision differs from the saved catalog, are then fetched one by one, and the
    /// catalog is saved.
    /// </summary>
    public class ResourceVerifier : IResourceVerifier
    {
        private const string LogTag = "ResourceVerifier";

        private readonly ISmartFactory<IBulkDownload> _downloaderFactory;
        private readonly ISmartFactory<IBulkDownloadTaskDownloader> _taskDownloaderFactory;
        private readonly IWritableStorage _storage;
        private readonly IHomeThreadHelper _homeThread;
        private readonly Core.ISettings _settings;
        private readonly ILog _log;

        public ResourceVerifier(ISmartFactory<IBulkDownload> downloaderFactory, ISmartFactory<IBulkDownloadTaskDownloader> taskDownloaderFactory,
            IWritableStorage storage, IHomeThreadHelper homeThread, Core.ISettings settings, ILog log)
        {
            _downloaderFactory = downloaderFactory;
            _taskDownloaderFactory = taskDownloaderFactory;
            _storage = storage;
            _homeThread = homeThread;
            _settings = settings;
            _log = log;
        }

        public Action<List<BulkDownloaderTask>> onDone { get; set; }
        public Action<string> onError { get; set; }
        public Func<string, string, bool> goodFile { get; set; }

        public void initByJsonString(string fileList, string[] sources, string[] sourceFilePaths, string filter,
            Dictionary<string, string> sourceDefaults, string defaultFile, string[] httpHeaders)
        {
            var tasks = BulkDownloaderTaskParser.deserialize(fileList);
            // Server folder -> local folder; the filter's folder lands at the storage root.
            var folders = new Dictionary<string, string>(_settings.serverConfigurations.resourcesBaseFolders ?? new Dictionary<string, string>());
            folders[filter.Split('|')[0]] = string.Empty;
            var files = BulkDownloaderTaskFilter.filter(tasks, task => folders.Keys.Any(folder => task.fileName.StartsWith(folder + "/")));
            _log.LogFormat(LogTag, "{0} of {1} files to verify", files.Count, tasks.Count);
            _homeThread.executeCoroutine(verify(tasks, files, folders, sources, httpHeaders));
        }

        private IEnumerator verify(List<BulkDownloaderTask> tasks, List<BulkDownloaderTask> files, Dictionary<string, string> folders,
            string[] sources, string[] httpHeaders)
        {
            var checksums = (IBulkDownloadTaskDownloader)_taskDownloaderFactory.create();
            yield return checksums.downloadTaskAsync(_settings.serverConfiguration.resourceChecksums);
            var failed = badFiles(checksums.checksumsResult);
            if (failed.Count > 0 && sources.Length > 0)
            {
                yield return unpack(sources[0], httpHeaders);
                failed = badFiles(checksums.checksumsResult);
            }

            var download = (IBulkDownload)_downloaderFactory.create();
            // A checksum decides over the saved catalog: a good file is current, a bad one is fetched.
            if (checksums.checksumsResult != null)
            {
                foreach (var file in files)
                {
                    var localPath = TaskUtils.transformToLocalPath(file.fileName, folders);
                    if (!checksums.checksumsResult.Exists(x => x.fileName == localPath)) continue;
                    download.versionsList.RemoveAll(x => x.fileName == file.fileName);
                    if (!failed.Contains(localPath)) download.versionsList.Add(new BulkDownloaderTask(file));
                }
            }
            download.onDone = () => {
                download.Dispose();
                if (download.filesWithError.Count > 0)
                {
                    onError(string.Join(", ", download.filesWithError));
                    return;
                }
                download.saveCurrentVersions(download.versionsList);
                onDone(tasks);
            };
            download.download(files, folders);
        }

        /// <summary>
        /// Local names of the listed files whose checksum fails; none without a list.
        /// </summary>
        private List<string> badFiles(List<ResourceVerifierTask> checksums)
        {
            var result = checksums == null ? new List<string>() : checksums.Where(x => !goodFile(x.fileName, x.fileChecksum)).Select(x => x.fileName).ToList();
            _log.LogFormat(LogTag, "{0} of {1} files fail their checksum", result.Count, checksums == null ? 0 : checksums.Count);
            return result;
        }

        /// <summary>
        /// Writes each entry of the archive at its path in the storage.
        /// </summary>
        private IEnumerator unpack(string url, string[] httpHeaders)
        {
            using (var request = UnityWebRequest.Get(url))
            {
                foreach (var header in httpHeaders)
                {
                    var parts = header.Split(new[] { ':' }, 2);
                    request.SetRequestHeader(parts[0].Trim(), parts[1].Trim());
                }
                yield return request.SendWebRequest();
                if (request.responseCode != 200)
                {
                    _log.LogErrorFormat(LogTag, "archive '{0}' not received ({1})", url, request.responseCode);
                    yield break;
                }
                using (var archive = new ZipArchive(new MemoryStream(request.downloadHandler.data), ZipArchiveMode.Read))
                {
                    foreach (var entry in archive.Entries.Where(x => x.Name.Length > 0))
                    {
                        var bytes = new MemoryStream();
                        using (var stream = entry.Open()) stream.CopyTo(bytes);
                        _storage.writeFile(entry.FullName, bytes.ToArray());
                    }
                    _log.LogFormat(LogTag, "archive '{0}' unpacked: {1} files", url, archive.Entries.Count);
                }
            }
        }
    }
}
