using System;
using System.Collections.Generic;
using System.Linq;

namespace Server.Auxiliary
{
    /// <summary>
    /// IResourceVerifier over BulkDownload: files of the filter's folder and of the settings'
    /// resource folders whose revision differs from the saved catalog are fetched one by one, then
    /// the catalog is saved.
    /// </summary>
    public class ResourceVerifier : IResourceVerifier
    {
        private const string LogTag = "ResourceVerifier";

        private readonly ISmartFactory<IBulkDownload> _downloaderFactory;
        private readonly IHomeThreadHelper _homeThread;
        private readonly Core.ISettings _settings;
        private readonly ILog _log;

        public ResourceVerifier(ISmartFactory<IBulkDownload> downloaderFactory, IHomeThreadHelper homeThread, Core.ISettings settings, ILog log)
        {
            _downloaderFactory = downloaderFactory;
            _homeThread = homeThread;
            _settings = settings;
            _log = log;
        }

        public Action<List<BulkDownloaderTask>> onDone { get; set; }
        public Action<string> onError { get; set; }

        public void initByJsonString(string fileList, string[] sources, string[] sourceFilePaths, string filter,
            Dictionary<string, string> sourceDefaults, string defaultFile, string[] httpHeaders)
        {
            var tasks = BulkDownloaderTaskParser.deserialize(fileList);
            // Server folder -> local folder; the filter's folder lands at the storage root.
            var folders = new Dictionary<string, string>(_settings.serverConfigurations.resourcesBaseFolders ?? new Dictionary<string, string>());
            folders[filter.Split('|')[0]] = string.Empty;
            var files = BulkDownloaderTaskFilter.filter(tasks, task => folders.Keys.Any(folder => task.fileName.StartsWith(folder + "/")));
            _log.LogFormat(LogTag, "{0} of {1} files to verify", files.Count, tasks.Count);

            var download = (IBulkDownload)_downloaderFactory.create();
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
            _homeThread.execute(_ => download.download(files, folders));
        }
    }
}
