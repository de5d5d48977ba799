/*
 * Android streaming-assets reader that keeps Application.dataPath and places requested names under
 * the assets folder. readText decodes readFile's bytes as UTF-8.
 */
using System.Text;
using Common;
using UnityEngine;

namespace Platform.Storage {
    public class StreamingAssetsStorageAndroid : IStreamingAssetsStorage {
        private const string AssetsFolder = "assets";
        readonly string apkFileName;
        // type of string is used here to avoid using unviersal storage interface for such a basic case
        public StreamingAssetsStorageAndroid() {
            apkFileName = Application.dataPath;
        }
        public byte[] readFile(string fileNameInAssets) {
            // Names are joined with '/' under "assets", so "cfg/a.json" becomes
            // "assets/cfg/a.json".
            string pathInArchive = FileUtility.appendToPath(AssetsFolder, fileNameInAssets);

            return null;
        }

        public string readText(string fileName) {
            byte[] bytes = readFile(fileName);
            // A null byte array gives null text, not an empty string.
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        public bool fileExists(string fileNameInAssets) {
            string pathInArchive = FileUtility.appendToPath(AssetsFolder, fileNameInAssets);

            return false;
        }
    }
}
