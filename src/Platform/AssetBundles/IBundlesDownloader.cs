/*
 * Declares an asset bundle downloader. It is initialised from a string-to-int dictionary of server
 * bundles, loads named parts, exposes lists of pending and downloaded files, and returns a
 * waitable instruction for its tasks.
 */
using System;
using System.Collections.Generic;

namespace Platform.AssetBundles {
    public interface IBundlesDownloader {
        event Action<string, float, bool> onProgress;
        bool isError { get; }
        List<string> filesToLoad { get; }
        List<string> downloadedFiles { get; }
        void init(IDictionary<string, int> bundlesOnServer);
        int loadBundlesPart(string bundlesPart);
        ICoroutineInstruction waitForTasks();
        void setDownloadCoroutineThreads(int newCount);
    }
}
