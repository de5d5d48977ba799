/*
 * Loads the asset bundles of a level part through one or more coroutines on the home thread,
 * downloading those missing from the cache. init copies the server's map of bundle paths to
 * revisions, sets the cache expiry and starts the coroutines. loadBundlesPart then fills a shared
 * queue that every mainCycle coroutine drains, and waitForTasks completes when the remaining-task
 * counter reaches zero. Progress is reported through onProgress for each bundle, a failure only
 * sets isError, and Dispose ends all loops at their next check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using Core;
using Game.Stat;
using Platform.Storage;
using UnityEngine;

namespace Platform.AssetBundles
{
    public class BundlesDownloader : IBundlesDownloader, IDisposable
    {
        private const string LogTag = "BundlesDownloader";
        private const int DefaultDownloadThreadCount = 1;
        private const int CachingExpirationDelayDays = 30;
        /// <summary>
        /// Server-side prefix: a local bundle path such as a/x is looked up in the revision map as
        /// this prefix plus that path.
        /// </summary>
        public const string BundlesBasePath = "s/bundles/Android/";

        private readonly ILog _log;
        private readonly ISettings _settings;
        private readonly IAssetsCatalogue _assetsCatalogue;
        private readonly IResourceManager _resourceManager;
        private readonly IHomeThreadHelper _homeThread;

        private HashSet<string> _loadedBundles = new HashSet<string>();
        private Queue<string> _tasks = new Queue<string>();
        private Dictionary<string, int> _bundlesOnServer;
        public event System.Action<string, float, bool> onProgress;
        private int _remainTaskCount;
        private List<ICoroutineState> _coroutineCycle = new List<ICoroutineState>();
        private int _currentDownloadThreadCount = DefaultDownloadThreadCount;
        private bool _active;

        public BundlesDownloader(ILog log,
                                 ISettings settings,
                                 IAssetsCatalogue assetsCatalog,
                                 IResourceManager resourceManager,
                                 IHomeThreadHelper homeThread)
        {
            _log = log;
            _settings = settings;
            _assetsCatalogue = assetsCatalog;
            _resourceManager = resourceManager;
            _homeThread = homeThread;
        }

        public bool isError { get; private set; }
        public List<string> filesToLoad { get; private set; }
        public List<string> downloadedFiles { get; private set; }

        public void Dispose()
        {
            _active = false;
        }

        public void init(IDictionary<string, int> bundlesOnServer)
        {
            isError = false;
            _bundlesOnServer = new Dictionary<string, int>(bundlesOnServer);

            // The expiry is given in seconds: 30 days is 30*3600*24 = 2,592,000.
            Caching.expirationDelay = CachingExpirationDelayDays*3600*24;
            _active = true;

            setDownloadCoroutineThreads(DefaultDownloadThreadCount);
        }

        public void setDownloadCoroutineThreads(int newCount)
        {

            // Every running coroutine is cancelled before new ones start, so changing the count
            // never leaves extra loops draining the queue.
            for (int i = _coroutineCycle.Count - 1; i >= 0; --i)
            {
                if (_coroutineCycle[i] != null)
                {
                    _coroutineCycle[i].cancel();
                }
            }
            _coroutineCycle.Clear();

            _currentDownloadThreadCount = newCount;
            for (int i = 0; i < _currentDownloadThreadCount; ++i)
            {
                _coroutineCycle.Add(_homeThread.executeCoroutine(mainCycle()));
            }
        }

        public int loadBundlesPart(string bundlesPart)
        {
            var bundles = _assetsCatalogue
                .bundlesForLevel(bundlesPart)
                .Where(x => !_loadedBundles.Contains(x))
                .ToList();

            // Bundles loaded earlier are already excluded. downloadedFiles holds the server paths
            // not yet cached, and filesToLoad holds every server path the server knows; bundles
            // missing from the server map appear in neither.
            downloadedFiles = getBundlesToDownload(bundles, true);
            filesToLoad = getBundlesToDownload(bundles, false);

            // Matching uses substrings, since a server path contains its local path. Bundles that
            // need a download are queued first, then cached ones, and each group is sorted; for
            // example, uncached a/x and cached a/y queue as a/x, then a/y.
            var toJump = bundles.FindAll(bundle => downloadedFiles.Find(downloadedBundle => downloadedBundle.Contains(bundle)) != null);
            toJump.Sort((path1, path2) => path1.CompareTo(path2));
            foreach (var bundleName in toJump)
            {
                _tasks.Enqueue(bundleName);
            }

            var remain = bundles.FindAll(bundle => downloadedFiles.Find(downloadedBundle => downloadedBundle.Contains(bundle)) == null);
            remain.Sort((path1, path2) => path1.CompareTo(path2));
            foreach (var bundleName in remain)
            {
                _tasks.Enqueue(bundleName);
            }

            // The counter is reset to the queue length, and waitForTasks watches it.
            _remainTaskCount = _tasks.Count;
            bundlesToLoadCount = _tasks.Count;
            bundlesLoaded = 0;

            // The stats event is sent only when at least one bundle must actually be downloaded.
            if (downloadedFiles.Count > 0)
            {
                InitStatHelper.sendEvent(
                    InitStatHelper.InitStep.run_step_client_bundles,
                    "part/pd", bundlesPart, "status/pd", "dl_start");

            }
            _log.LogFormat(LogTag, "Added {0} bundles to download", downloadedFiles.Count);
            // Returns how many bundles the level needs beyond those already loaded, counting ones
            // absent from the server.
            return bundles.Count;
        }

        public ICoroutineInstruction waitForTasks()
        {
            return new WaitForCondition(() => _remainTaskCount == 0);
        }


        private int bundlesToLoadCount = 0;
        private int bundlesLoaded = 0;

        /// <summary>
        /// Each coroutine waits one frame per pass. Once work exists, it drains the shared queue
        /// and yields on every bundle load; several coroutines can take turns dequeuing from the
        /// same queue.
        /// </summary>
        private IEnumerator mainCycle()
        {
            _log.Log(LogTag, "Work");
            // Each coroutine creates its own ResourceManager and reads its error after each load;
            // the injected one is used only for cache checks.
            ResourceManager resourceManager = new ResourceManager(_log, _homeThread);

            while (_active)
            {
                yield return null;

                if (_tasks.Count == 0)
                    continue;
                

                _log.LogFormat(LogTag, "There are {0} bundles to load", bundlesToLoadCount);

                while (_tasks.Count > 0)
                {
                    var localBundlePath = _tasks.Dequeue();
                    var serverBundlePath = FileUtility.appendToPath(BundlesBasePath, localBundlePath);
                    // isDownload tells progress listeners whether this bundle had to be fetched
                    // rather than loaded from the cache.
                    var isDownload = downloadedFiles.Find(bundle => bundle.Contains(localBundlePath)) != null;

                    int bundleRevision;
                    // A bundle with no server revision is dropped but still counted as done in
                    // _remainTaskCount.
                    if (!_bundlesOnServer.TryGetValue(serverBundlePath, out bundleRevision))
                    {
                        _log.LogErrorFormat(LogTag, "Bundle {0} was not found on server!", serverBundlePath);
                        _remainTaskCount--;
                        continue;
                    }

                    _log.LogFormat(LogTag, "Loading bundle {0}:{1}", serverBundlePath, bundleRevision);

                    yield return resourceManager.loadBundleAsync(serverBundlePath, bundleRevision, progress =>
                    {
                        if (onProgress != null)
                            onProgress(localBundlePath, progress, isDownload);
                    });

                    // A failed load sets isError but still counts as done, so waitForTasks still
                    // finishes; only successful bundles join _loadedBundles and are skipped on
                    // later calls.
                    if (!string.IsNullOrEmpty(resourceManager.error))
                    {
                        isError = true;
                    }
                    else
                    {
                        _loadedBundles.Add(localBundlePath);
                    }
                    bundlesLoaded++;
                    _remainTaskCount--;
                    // A final report of 1.0 marks the bundle finished, whatever value the async
                    // progress reached.
                    if (onProgress != null)
                    {
                        onProgress(localBundlePath, 1.0f, isDownload);
                    }
                }
            }
        }

        private List<string> getBundlesToDownload(List<string> bundles, bool notInCache)
        {
            var res = new List<string>();
            _log.LogFormat(LogTag, "Check {0} bundles in cache", bundles.Count);

            var isInCache = false;
            for (int i = 0; i < bundles.Count; ++i)
            {
                var bundlePath = FileUtility.appendToPath(BundlesBasePath, bundles[i]);

                int bundleRevision;
                if (!_bundlesOnServer.TryGetValue(bundlePath, out bundleRevision))
                {
                    _log.LogErrorFormat(LogTag, "Bundle {0} was not found on server!", bundlePath);
                    continue;
                }

                isInCache = _resourceManager.checkBundle(bundlePath, bundleRevision);

                // With notInCache true, only uncached bundles are kept; with false, every bundle
                // found on the server is kept.
                if (notInCache && !isInCache || !notInCache)
                {
                    res.Add(bundlePath);
                }
                _log.LogFormat(LogTag, "Bundle {0} {1} in cache!", bundlePath, isInCache ? string.Empty : "not");
            }
            return res;
        }
    }
}
