/*
 * Declares a disposable bulk downloader that takes a task list and a string-to-string folder
 * filter and runs either directly or as a waitable instruction. It records version tasks and
 * failed files, and can save current versions.
 */
using System;
using System.Collections.Generic;

namespace Server.Auxiliary {
    public interface IBulkDownload : IDisposable {
        /// <summary>
        /// These are plain settable delegates, not events: assigning one replaces the previous
        /// handler rather than adding to it.
        /// </summary>
        Action onDone { get; set; }
        Action<float> onProgress { get; set; }
        List<BulkDownloaderTask> versionsList { get; }
        List<string> filesWithError { get; }
        void download(List<BulkDownloaderTask> filesToDownload, Dictionary<string,string> resourceFoldersFilter);
        ICoroutineInstruction downloadAsync(List<BulkDownloaderTask> filesToDownload, Dictionary<string,string> resourceFoldersFilter);
        void saveCurrentVersions(List<BulkDownloaderTask> currentFileVersions);
    }
}
