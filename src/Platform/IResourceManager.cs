/*
 * Declares loading Unity assets by path, either synchronously or as a coroutine result, and
 * handling versioned asset bundles: checking, loading by callback or waitable instruction,
 * unloading, listing names and clearing a cache.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Platform {
    public interface IResourceManager {
        string error { get; }
        /// <summary>
        /// global:: is needed because inside namespace Platform a bare AssetBundles would resolve
        /// to Platform.AssetBundles.
        /// </summary>
        global::AssetBundles.BundlesContext bundleContext { get; set; }
        /// <summary>
        /// Object here is UnityEngine.Object, because System is not imported; that is also why
        /// Action is written fully qualified below.
        /// </summary>
        T getResource<T>(string path) where T : Object;
        ICoroutineResult<object> getResourceAsync(string path);
        bool checkBundle(string bundlePath, int version);
        void loadBundle(string bundlePath, int version, System.Action<string, string> onDone, System.Action<float> onProgress);
        void unloadBundle(string bundlePath, bool unloadAllObjects = false);
        ICoroutineInstruction loadBundleAsync(string bundlePath, int version, System.Action<float> onProgress);
        List<T> GetAllAssetsAtPath<T>(string path) where T : Object;
        List<string> getBundleNames();
        List<string> getAllAssetNames();
        void clearCache();
    }
}
