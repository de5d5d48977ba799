/*
 * File storage rooted at the platform's persistent path, which is fetched on first use and cached.
 * Reads, writes and existence checks take names relative to that root, while removeDirectory and
 * fileSize use the path exactly as given. directorySize walks the tree with
 * forAllFilesAndDirectories and passes the full paths that the listing returns back into the same
 * methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common;
using UnityEngine;

namespace Platform.Storage {
    public class WritableStorage : IWritableStorage {
        private const string LogTag = "WritableStorage";
        private readonly ILog _log;
        private readonly IPlatformStuff _platformStuff;
        private string _baseDirectory;

        public string baseDirectory {
            get {
                if (_baseDirectory == null) {
                    _baseDirectory = _platformStuff.persistentPath;
                }
                return _baseDirectory;
            }
        }

        public string writablePath {
            get {
                // Unlike baseDirectory, this getter also creates the folder if it is missing.
                if (!Directory.Exists(baseDirectory)) {
                    Directory.CreateDirectory(baseDirectory);
                }
                return baseDirectory;
            }
        }

        public WritableStorage(ILog log, IPlatformStuff platformStuff) {
            _log = log;
            _platformStuff = platformStuff;
        }

        public void createDirectory(string path) {
            string fullPath = Path.Combine(baseDirectory, path);
            Directory.CreateDirectory(fullPath);
        }

        // CACHE RELEVANT
        public byte[] readFile(string fileName) {
            string fileFullName = FileUtility.appendToPath(baseDirectory, fileName);
            // A missing file gives null instead of an exception.
            if (!fileExists(fileName)) {
                return null;
            }
            return File.ReadAllBytes(fileFullName);
        }

        public string readText(string fileName) {
            string fileFullName = FileUtility.appendToPath(baseDirectory, fileName);
            if (!fileExists(fileName)) {
                return null;
            }
            return File.ReadAllText(fileFullName);
        }

        public bool writeFile(string fileName, byte[] data) {
            string fileFullName = FileUtility.appendToPath(baseDirectory, fileName);
            // The parent folder is created outside the try, so a failure there throws. Only an
            // IOException from the write itself is turned into false.
            FileUtility.createDirectoryForFile(fileFullName);
            try {
                File.WriteAllBytes(fileFullName, data);
            } catch (IOException e) {
                return false;
            }
            return true;
        }

        public bool writeText(string fileName, string text) {
            string fileFullName = FileUtility.appendToPath(baseDirectory, fileName);
            FileUtility.createDirectoryForFile(fileFullName);
            try {
                File.WriteAllText(fileFullName, text);
            } catch (IOException e) {
                return false;
            }
            return true;
        }

        public void removeFile(string fileName) {
            // Removing a missing file does nothing.
            if (!fileExists(fileName)) {
                return;
            }

            string fullPath = Path.Combine(baseDirectory, fileName);
            File.Delete(fullPath);
        }

        public void removeDirectory(string directoryPath) {
            // The path is not joined to baseDirectory, and the folder is deleted with all its
            // contents.
            Directory.Delete(directoryPath, true);
        }

        public bool fileExists(string fileName) {
            string fullPath = Path.Combine(baseDirectory, fileName);
            return File.Exists(fullPath);
        }

        public long fileSize(string filePath) {
            // Expects a full path, like the entries that getFiles returns; a missing file throws.
            FileInfo fileInfo = new FileInfo(filePath);
            return fileInfo.Length;
        }

        public long directorySize(string directoryPath) {
            long result = 0;
            // Only files add to the sum; folders are reported to the action but add nothing.
            forAllFilesAndDirectories(directoryPath, (path, isDirectory) => {
                if (!isDirectory) {
                    result += fileSize(path);
                }
            });
            return result;
        }

        public List<string> getFiles(string relativePath) {
            // Entries come back as full paths that include baseDirectory.
            string fullPath = Path.Combine(baseDirectory, relativePath);
            return new List<string>(Directory.GetFiles(fullPath));
        }

        public List<string> getDirectories(string relativePath) {
            string fullPath = Path.Combine(baseDirectory, relativePath);
            return new List<string>(Directory.GetDirectories(fullPath));
        }

        /// <summary>
        /// The recursion passes the full paths from getDirectories back into getFiles and
        /// getDirectories. Path.Combine returns its second argument unchanged when that argument is
        /// rooted, so these lookups resolve correctly as long as baseDirectory itself is rooted.
        /// </summary>
        void forAllFilesAndDirectories(string path, Action<string, bool> action) {
            List<string> files = getFiles(path);
            List<string> directories = getDirectories(path);
            foreach (string s in files) {
                action(s, false);
            }
            foreach (string directory in directories) {
                action(directory, true);
                forAllFilesAndDirectories(directory, action);
            }
        }
    }
}
