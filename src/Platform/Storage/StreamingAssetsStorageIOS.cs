/*
 * Streaming-assets reader for iOS that reads directly from Application.streamingAssetsPath,
 * captured once at construction, and turns any read failure into null.
 */
using System.IO;

namespace Platform.Storage {
    public class StreamingAssetsStorageIOS : IStreamingAssetsStorage {
        readonly string streamingAssetsPath;

        public StreamingAssetsStorageIOS() {
            this.streamingAssetsPath = UnityEngine.Application.streamingAssetsPath;
        }

        // CACHE RELEVANT
        public byte[] readFile(string fileName) {
            try {
                // Every exception is caught, so a missing file and an unreadable one both give
                // null; fileExists tells them apart.
                return File.ReadAllBytes(FileUtility.appendToPath(this.streamingAssetsPath, fileName));
            } catch {
                return null;
            }
        }

        public string readText(string fileName) {
            try {
                return File.ReadAllText(FileUtility.appendToPath(this.streamingAssetsPath, fileName));
            } catch {
                return null;
            }
        }

        public bool fileExists(string fileName) {
            return File.Exists(FileUtility.appendToPath(this.streamingAssetsPath, fileName));
        }
    }
}
