/*
 * Keeps loaded asset bundles, plus an index from lowercase asset name to the bundle that holds it,
 * and serves synchronous and asynchronous asset loads out of that index. loadBundle chooses a
 * local streaming-assets file or a server URL. downloadAssetBundle then fetches the bundle through
 * UnityWebRequest with up to three attempts, records it and indexes its asset names before calling
 * back. Asset lookups append the requested path to Assets/BundleResources and lowercase it so it
 * matches the index. unloadBundle removes a bundle's index entries before unloading the bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Platform.Storage;
using UnityEngine;
using Common;
using UnityEngine.Networking;

namespace Platform
{
    public class ResourceManagerGameObject : MonoBehaviour
    {
        private const string LogTag = "ResourceManager";
        /// <summary>
        /// Counts the first attempt as well; tryNum starts at 1, so a bundle is requested at most
        /// three times.
        /// </summary>
        private const int TryCount = 3;

        private class AssetBundleRecord
        {
            public string name;
            public AssetBundle assetBundle;
        }

        private ILog _log;
        private Core.ISettings _settings;
        private IStreamingAssetsStorage _streamingAssetsStorage;

        /// <summary>
        /// Loaded bundles, keyed by URL followed by version. For example,
        /// "&lt;fileServer&gt;/ui.bundle?v=7" with version 7 gives the key
        /// "&lt;fileServer&gt;/ui.bundle?v=77". getBundleNames returns these keys, and unloadBundle
        /// expects them.
        /// </summary>
        private readonly Dictionary<string, AssetBundleRecord> _assetBundles = new Dictionary<string, AssetBundleRecord>();
        /// <summary>
        /// Maps each lowercase asset name to the first bundle indexed with that name; a later
        /// bundle holding the same name does not replace the link.
        /// </summary>
        private readonly Dictionary<string, AssetBundleRecord> _resourceToBundle = new Dictionary<string, AssetBundleRecord>();
        private Thread _decompressThread;
        private int _filesForDecompress = 0;
        private int[] _currentProgress = new int[1];
        private byte[] _currentFileForDecompress = new byte[0];
        private string _currentPathForDecompress = string.Empty;

        private void Start()
        {
            _log = TheGame.ioc.getClass<ILog>(false);
            _settings = TheGame.ioc.getClass<Core.ISettings>(false);
            _streamingAssetsStorage = TheGame.ioc.getClass<IStreamingAssetsStorage>(false);
        }

        /// <summary>
        /// Components are not stored as assets themselves, so the GameObject at that path is loaded
        /// and the component taken from it. Null comes back if the path is not indexed, the asset
        /// is missing or the GameObject lacks the component.
        /// </summary>
        public T getResource< T >( string path ) where T : UnityEngine.Object
        {
            string assetBundlePath;
            AssetBundleRecord bundle = getAssetBundle(path, out assetBundlePath);
            if (bundle == null)
            {
                return null;
            }

            if (typeof(T).IsSubclassOf(typeof(Component)))
            {
                GameObject asset = bundle.assetBundle.LoadAsset<GameObject>(assetBundlePath);
                return asset == null ? null : asset.GetComponent<T>();
            }

            return bundle.assetBundle.LoadAsset<T>(assetBundlePath);
        }

        /// <summary>
        /// Returns null when the path is not indexed. Unlike getResource, T goes straight to
        /// LoadAssetAsync, with no GameObject step for components.
        /// </summary>
        public AssetBundleRequest getResourceAsync< T >( string path ) where T : UnityEngine.Object
        {
            string assetBundlePath;
            AssetBundleRecord bundle = getAssetBundle(path, out assetBundlePath);
            if (bundle == null)
            {
                return null;
            }

            return bundle.assetBundle.LoadAssetAsync<T>(assetBundlePath);
        }

        /// <summary>
        /// Builds the same URL loadBundle would use with local bundles allowed, so a
        /// streaming-assets copy is checked under its file URL.
        /// </summary>
        public bool checkBundleCaching(string bundlePath, int version)
        {
            string localBundlePath = FileUtility.appendToPath(Application.streamingAssetsPath, bundlePath);
            string url = getBundleURL(bundlePath, version, localBundlePath);
            return Caching.IsVersionCached(url, version);
        }

        /// <summary>
        /// dontLoadLocalBundles forces the server URL even when a streaming-assets copy exists. For
        /// a bundle that is already loaded, the callback runs inside StartCoroutine, because the
        /// coroutine reaches it before its first yield.
        /// </summary>
        public void loadBundle( string bundlePath, int version, Action<AssetBundle, string> callback, Action<float> onProgress , bool dontLoadLocalBundles = false)
        {
            string localBundlePath = FileUtility.appendToPath(Application.streamingAssetsPath, bundlePath);
            _log.Log( LogTag, "Bundle path: "  + bundlePath, false);
            _log.Log( LogTag, "Local bundle path: "  + localBundlePath, false);
            string url = getBundleURL(bundlePath, version, localBundlePath, dontLoadLocalBundles);
            StartCoroutine(downloadAssetBundle(url, version, 1, callback, onProgress));
        }

        /// <summary>
        /// Unknown keys are ignored. Index entries are removed first because deindexResources reads
        /// the asset names from the bundle, which must still be loaded.
        /// </summary>
        public void unloadBundle(string key, bool unloadAllObjects = false)
        {
            if (!_assetBundles.ContainsKey(key))
            {
                return;
            }

            AssetBundleRecord record = _assetBundles[key];
            deindexResources(record);

            record.assetBundle.Unload(unloadAllObjects);

            _assetBundles.Remove(key);
        }

        public List<string> getBundleNames()
        {
            List<string> result = new List<string>(_assetBundles.Keys);
            return result;
        }

        public List<string> getAssetNames()
        {
            List<string> result = new List<string>(_resourceToBundle.Keys);
            return result;
        }

        /// <summary>
        /// On a name clash the first bundle keeps the link and only a warning is logged, so a
        /// duplicate asset is served from whichever bundle was indexed first.
        /// </summary>
        void indexResources(AssetBundleRecord record)
        {
            string[] resourceNames = record.assetBundle.GetAllAssetNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
				string resourceName = resourceNames[i].ToLower();
                if (_resourceToBundle.ContainsKey(resourceName))
                {
                    _log.LogFormat(LogTag, "Warning: asset with name {0} is already linked to {1}",
                        resourceName,
                        _resourceToBundle[resourceName].name);
                }
                else
                {
                    _log.LogFormat(LogTag, "Resource with name {0} has been indexed", resourceName);
                    _resourceToBundle.Add(resourceName, record);
                }
            }
        }

        void deindexResources(AssetBundleRecord record)
        {
            // The names are read before lowercasing, unlike in indexResources. A name that is
            // not indexed is skipped.
            foreach (string resourceName in record.assetBundle.GetAllAssetNames())
            {
                AssetBundleRecord otherRecord;
                if (!_resourceToBundle.TryGetValue(resourceName, out otherRecord))
                {
                    continue;
                }
                // Skipping here keeps another bundle's link alive when both bundles hold an asset
                // with the same name.
                if (record != otherRecord)
                {
                    _log.LogFormat(LogTag, "Warning: can't remove link to asset {0} 'cause it is linked to another bundle {1}",
                        resourceName,
                        otherRecord.name);
                    continue;
                }

                _resourceToBundle.Remove(resourceName);
            }
        }

        /// <summary>
        /// The lowercased assetBundlePath is also the name passed to LoadAsset. A miss is logged as
        /// an error and returns null.
        /// </summary>
        AssetBundleRecord getAssetBundle(string path, out string assetBundlePath)
        {
            assetBundlePath = FileUtility.appendToPath("Assets/BundleResources", path).ToLower();
            if (!_resourceToBundle.ContainsKey( assetBundlePath ))
            {
                _log.LogErrorFormat(LogTag, "'_resourceToBundle' doesn't contain record for '{0}'", assetBundlePath);
                return null;
            }
            return _resourceToBundle[assetBundlePath];
        }

        IEnumerator downloadAssetBundle(string url, int version, int tryNum, Action<AssetBundle, string> callback, Action<float> onProgress)
        {
            string bundleName = url.Substring(url.LastIndexOf("/") + 1);
            string keyName = url + version;
            // A bundle already loaded under this URL and version is handed back without a new
            // request.
            if (_assetBundles.ContainsKey(keyName))
            {
                AssetBundleRecord record = _assetBundles[keyName];

                callback(record.assetBundle, string.Empty);

                yield return null;
                yield break;
            }
            // Wait for the Caching system to be ready
            while (!Caching.ready)
            {
                yield return null;
            }

	        // Cached bundles still go through the request, but progress is not reported for them.
	        // The loop below yields each frame until the request finishes.
	        bool isDownload = !Caching.IsVersionCached(url, version);

            // Start a download of the given URL
            _log.LogFormat(LogTag, "Loading asset bundle from {0}", url);

            DateTime startTime = DateTime.Now;         

            // Passing the version lets Unity's cache store and serve the bundle by URL and
            // version; a CRC of 0 disables the CRC check.
            using (UnityWebRequest webRequest = UnityWebRequest.GetAssetBundle(url, (uint) version, 0U))
            {
                webRequest.Send();

                // Wait for download to complete
                do
                {
                    // The do-while yields at least one frame before it checks isDone; progress is
                    // reported only for bundles that were not already cached.
                    if (isDownload)
                    {
                        if (onProgress != null)
                            onProgress(webRequest.downloadProgress);
                    }
                    yield return null;
                } while (!webRequest.isDone);

                if (webRequest.isError)
                {
                    // With TryCount 3, attempts 1 and 2 each start a fresh coroutine with the next
                    // number and end this one, which disposes this request. Attempt 3 passes the
                    // request's error to callback with a null bundle.
                    if (tryNum < TryCount)
                    {
                        _log.LogError(LogTag, "Error while bundle download. Try again!");
                        StartCoroutine(downloadAssetBundle(url, version, ++tryNum, callback, onProgress));
                        yield break;
                    }
                    else
                    {
                        _log.LogErrorFormat(LogTag, "Error: {0}", webRequest.error);
                        callback(null, webRequest.error);
                        yield break;
                    }
                }

                AssetBundle bundle = ((DownloadHandlerAssetBundle)webRequest.downloadHandler).assetBundle;
                // A finished request that yields no bundle is not retried; the callback gets a
                // fixed message instead.
                if (bundle == null)
                {
                    _log.LogErrorFormat(LogTag, "Error: asset bundle {0} could not be loaded", url);
                    callback(null, "Asset bundle could not be loaded");
                    yield break;
                }
                _log.LogFormat(LogTag, "Loaded. Time {0} ms", (DateTime.Now - startTime).TotalMilliseconds );

                AssetBundleRecord record = new AssetBundleRecord
                {
                    assetBundle = bundle,
                    name = url
                };
                    
                // The record is indexed before the callback runs, so the bundle's assets can
                // already be loaded from inside the callback.
                _assetBundles.AddOrReplace(keyName, record);
                indexResources(record);

                callback(record.assetBundle, string.Empty);
            }
        }

	    string getBundleURL(string bundlePath, int version, string localBundlePath, bool dontLoadLocalBundles = false)
        {
            string url = string.Empty;
            if (!dontLoadLocalBundles && _streamingAssetsStorage.fileExists(bundlePath))
            {
                url = !localBundlePath.Contains( "://" ) ? "file://" + localBundlePath : localBundlePath;
                _log.LogFormat(LogTag, "Loading local bundle {0}", url);
            }
            else
            {
                url = string.Format("{0}?v={1}",
						FileUtility.appendToPath( _settings.serverConfiguration.fileServer, bundlePath), 
					version);
	        }

	        return url;
        }
    }
}
