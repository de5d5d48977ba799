/*
 * Declares a disposable file downloader that either queues a task or downloads one file as a
 * waitable instruction. Each file is given a server base directory, server and client file names
 * and an int version. It has settable done and failed callbacks and can locate files in storage.
 */
using System;

namespace Server {
    public interface IResourceDownloader : IDisposable {
        Action<string> onTaskDone { get; set; }
        Action<string> onTaskFailed { get; set; }

        void addTask(string serverBaseDirectory, string fileNameOnServer, string fileNameOnClient, int version);
        ICoroutineInstruction downloadFileAsync(string serverBaseDirectory, string fileNameOnServer, string fileNameOnClient, int version);
        string fileNameInStorage(string fileName);
        bool fileExistsInStorage(string fileName);
    }
}
