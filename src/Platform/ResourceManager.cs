/*
 * Loads assets by path, first from Unity's Resources and then from asset bundles held by a
 * ResourceManagerGameObject found in the scene, and forwards bundle loading to that component.
 * Synchronous loads return the asset or null. Asynchronous loads run a coroutine on the home
 * thread and fill a WaitForResult. A lookup that is still null after both sources is logged as an
 * error. Bundle loads record the last path and error, and loadBundleAsync turns the outcome into a
 * signal with or without an error flag.
 */
using Platform.Storage;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

namespace Platform
{
    public class ResourceManager : IResourceManager
    {
        private const string LogTag = "ResourceManager";

        private ResourceManagerGameObject _resourceManagerGO;

	    private string[] SpriteFileExtensions = new []
	    {
            "tga", "psd", "png", "jpg"
	    };

        private string[] AnimationFileExtensions = new []
	    {
            "anim"
	    };

        private readonly ILog _log;
        private readonly IHomeThreadHelper _homeThread;

        public ResourceManager(ILog log, IHomeThreadHelper homeThread)
        {
            _log = log;
            _homeThread = homeThread;
        }

        public string lastLoadedBundlePath { get; private set; }
        public string error { get; private set; } 
        public global::AssetBundles.BundlesContext bundleContext { get; set; }

        /// <summary>
        /// Finds the component on first use, and again whenever the cached one compares equal to
        /// null. Under Unity's overloaded null check, that includes a destroyed object.
        /// </summary>
        private ResourceManagerGameObject resourceManagerGO
        {
            get
            {
                if (_resourceManagerGO == null)
                {
                    _resourceManagerGO = UnityEngine.Object.FindObjectOfType<ResourceManagerGameObject>();
                }
                return _resourceManagerGO;
            }
        }

        public void clearCache()
        {
            Caching.CleanCache();
        }

        public T getResource<T>(string path) where T : UnityEngine.Object
        {
            T result = Resources.Load<T>(FileUtility.withoutExtension(path));

            if (result == null)
            {
	            Type type = typeof(T);

				// The type test is exact, so only requests typed as Sprite or Texture themselves
				// probe the extension list, not subclasses such as Texture2D. They do so only when
				// FileUtility.withoutExtension leaves the path unchanged.
				if ((type == typeof(Sprite) || type == typeof(Texture)) && FileUtility.withoutExtension(path) == path)
				{
					result = bundlesLoadWithExtensions<T>(path, SpriteFileExtensions);
				}
				else if (type == typeof(AnimationClip) && FileUtility.withoutExtension(path) == path)
				{
					result = bundlesLoadWithExtensions<T>(path, AnimationFileExtensions);
				}
				else
				{
					result = bundlesLoad<T>(path);
				}
            }


	        logResult(result, path);
            return result;

        }

	    /// <summary>
	    /// Tries path.ext for each extension in order, e.g. "UI/Icon" becomes "UI/Icon.tga", then
	    /// "UI/Icon.psd", and stops at the first non-null asset. The log is muted during the
	    /// probes, and its previous mute state is restored afterwards rather than switched off, so
	    /// an outer mute is kept.
	    /// </summary>
	    T bundlesLoadWithExtensions<T>(string path, string[] extensions) where T : UnityEngine.Object
	    {
		    var prevState = _log.mute;
		    _log.mute = true;
		    T result = null;
			foreach (string extension in extensions)
		    {
			    result = bundlesLoad<T>(string.Format("{0}.{1}", path, extension));
				if (result != null)
					break;
		    }
			_log.mute = prevState;
		    return result;
	    }

	    T bundlesLoad<T>(string path) where T : UnityEngine.Object
	    {
		    return resourceManagerGO.getResource<T>(path);
	    }

        /// <summary>
        /// Returns the pending result at once. The coroutine runs on the home thread and signals it
        /// after both the Resources and the bundle attempts, with null if neither found the asset.
        /// </summary>
        public ICoroutineResult<object> getResourceAsync(string path)
        {
            WaitForResult task = new WaitForResult();
            _homeThread.executeCoroutine(loadResourceCoroutine(path, task));
            return task;
        }

        private IEnumerator loadResourceCoroutine(string path, WaitForResult task)
        {
            ResourceRequest requestLocal = Resources.LoadAsync(FileUtility.withoutExtension(path));
            yield return requestLocal;
            object result = requestLocal.asset;

            if (result == null)
            {
                // A null request means the path is not indexed in any loaded bundle, so the bundle
                // wait is skipped and the result stays null.
                AssetBundleRequest requestBundle = resourceManagerGO.getResourceAsync<UnityEngine.Object>(path);
                if (requestBundle != null)
                {
                    yield return requestBundle;
                    result = requestBundle.asset;
                }
            }

            logResult(result, path);

            task.signal(result);
        }

        /// <summary>
        /// If Resources finds nothing, each indexed bundle asset name that contains path is loaded
        /// through getResource. Indexed names are lowercase and Contains is case-sensitive, so only
        /// a lowercase path can match.
        /// </summary>
        public List<T> GetAllAssetsAtPath< T >( string path ) where T : UnityEngine.Object
        {
            List<T> result = new List<T>(Resources.LoadAll<T>(path));

            if (result == null || result.Count == 0)
            {
                List<string> allResources = getAllAssetNames();
                for (int i = 0; i < allResources.Count; ++i)
                {
                    if (allResources[i].Contains(path))
                    {
                        result.Add(getResource<T>(allResources[i]));
                    }
                }
            }
            return result;
        }

        private void logResult(object result, string path)
        {
            if (result == null)
            {
                _log.LogErrorFormat(LogTag, "Can't load resource at path {0}", path);
            }
        }

        public bool checkBundle(string bundlePath, int version)
        {
            return resourceManagerGO.checkBundleCaching(bundlePath, version);
        }

        public void loadBundle(string bundlePath, int version, Action<string, string> onDone, Action<float> onProgress)
        {
            error = string.Empty;

            string path = bundlePath;
            // The completion lambda stores the path and the error before calling onDone, which
            // receives the requested path rather than the AssetBundle. The lambda's parameter
            // named error shadows the property, hence this.error.
            resourceManagerGO.loadBundle(bundlePath, version, (bundle, error) =>
            {
                lastLoadedBundlePath = path;
                this.error = error;
                onDone(path, error);
            }, onProgress);
        }

        /// <summary>
        /// A null or empty error signals plain completion; any other value is recorded in error and
        /// signals with the error flag set.
        /// </summary>
        public ICoroutineInstruction loadBundleAsync(string bundlePath, int version, Action<float> onProgress)
        {
            WaitForSignalWithError state = new WaitForSignalWithError();

            loadBundle(bundlePath, version, (b, e) =>
            {
                if (string.IsNullOrEmpty(e))
                {
                    state.signal();
                }
                else
                {
                    error = e;
                    state.signal(true);
                }
            }, onProgress);

            return state;
        }

        public void unloadBundle(string bundlePath, bool unloadAllObjects = false)
        {
            resourceManagerGO.unloadBundle(bundlePath, unloadAllObjects);
        }

        public List<string> getBundleNames()
        {
            return resourceManagerGO.getBundleNames();
        }

        public List<string> getAllAssetNames()
        {
            return resourceManagerGO.getAssetNames();
        }

        /// <summary>
        /// Stores the value before signalling, so code resumed by the signal can read result.
        /// </summary>
        public class WaitForResult : WaitForSignal, ICoroutineResult<object>
        {
            public object result { get; private set; }

            public virtual void signal(object result)
            {
                this.result = result;
                this.signal();
            }
        }
    }
}
