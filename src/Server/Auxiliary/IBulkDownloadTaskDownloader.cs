/*
 * Declares fetching a remote task by URL as a waitable instruction, with results exposed as lists
 * of version tasks and checksum tasks.
 */
using System.Collections.Generic;

namespace Server.Auxiliary {
    public interface IBulkDownloadTaskDownloader {
        List<BulkDownloaderTask> versionsResult { get; }
        List<ResourceVerifierTask> checksumsResult { get; }

        ICoroutineInstruction downloadTaskAsync(string remoteTaskUrl);
    }
}
