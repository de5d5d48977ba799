/*
 * Loads the bundle catalogue from bundles.json and answers which asset bundles a level needs. read
 * must run first. It takes the file from streaming assets when it is present there, otherwise from
 * writable storage, parses it into a dictionary and maps that into BundlesCatalogue. On empty or
 * unparsable content the catalogue is set to null. bundlesForLevel then walks the ordered level
 * list, gathers the bundles of every level up to the requested one, strips exception bundles and
 * returns level-prefixed paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Platform.Storage;

namespace Platform.AssetBundles
{
    public class AssetsCatalogue : IAssetsCatalogue
    {
        private const string LogTag = "AssetsCatalogue";
        private const string CatalogueFileName = "bundles.json";

        private ILog _log;
        private IWritableStorage _storage;
        private IStreamingAssetsStorage _streamingAssetsStorage;
        private IJsonToDictionary _jsonToDict;

        private BundlesCatalogue _catalogue;

        public AssetsCatalogue(ILog log,
                               IWritableStorage storage,
                               IStreamingAssetsStorage streamingAssetsStorage,
                               IJsonToDictionary jsonToDict)
        {
            _log = log;
            _storage = storage;
            _streamingAssetsStorage = streamingAssetsStorage;
            _jsonToDict = jsonToDict;
        }

        /// <summary>
        /// Only the dictionary is copied; the inner lists are still the catalogue's own.
        /// </summary>
        public Dictionary<string, List<string>> catalogue
        {
            get { return new Dictionary<string, List<string>>(_catalogue.bundles); }
        }
        public List<string> levels
        {
            get { return new List<string>(_catalogue.levels); }
        }

        /** 
            Reads catalogue from file and prepares it to fast access
        */
        public void read()
        {
            _log.LogFormat(LogTag, "Reading {0}...", CatalogueFileName);
            _catalogue = readFile<BundlesCatalogue>(CatalogueFileName);
        }

        /** 
            level - name of the level (Like: 11_1, Tropics2_1, giant, etc)
        */
        public List<string> bundlesForLevel(string level)
        {
            // An unknown level gives null, not an empty list.
            int levelIndex = _catalogue.levels.IndexOf(level);
            if (levelIndex == -1)
                return null;

            var levels = new List<string>();
            var result = new List<string>();

            // Levels with no bundles entry are logged and skipped without stopping the walk. For
            // example, with levels [a, b, c] and entries only for a and b, asking for b collects a
            // and then b.
            for (int i = 0; i <= levelIndex; ++i)
            {
                string levelName = _catalogue.levels[i];
                if (!_catalogue.bundles.ContainsKey(levelName))
                {
                    _log.LogErrorFormat(LogTag, "Can't find bundles for level {0}", levelName);
                    continue;
                }

                levels.Add(levelName);

                if (levelName == level)
                    break;
            }

            for (int i = 0; i < levels.Count; i++)
            {
                List<string> bundles = new List<string>(_catalogue.bundles[levels[i]]);
                removeExceptionBundles(ref bundles, levels);

                // Each bundle name is prefixed with its level, so bundle x of level a becomes
                // appendToPath("a", "x"); the combined list is then sorted.
                result.AddRange(bundles.ConvertAll(x => FileUtility.appendToPath(levels[i], x)));
            }
            result.Sort();
            return result;
        }

        private T readFile<T>(string fileName) where T : class, new()
        {
            string json;
            if (_streamingAssetsStorage.fileExists(fileName))
            {
                _log.LogFormat(LogTag, "Reading {0} from StreamingAssets...", fileName);
                json = _streamingAssetsStorage.readText(fileName);
            }
            else
            {
                json = _storage.readText(fileName);
            }

            // Empty content and parse failures both return null and are logged as errors, so read
            // leaves the catalogue null.
            if (string.IsNullOrEmpty(json))
            {
                _log.LogErrorFormat(LogTag, "Can't read data from file {0}", fileName);
                return null;
            }

            T data;
            try
            {
                var jsonDict = _jsonToDict.parse(json);
                data = Common.MergeObjectUtility.asObject<T>(jsonDict);
            }
            catch
            {
                _log.LogErrorFormat(LogTag, "Can't parse data from file {0}", fileName);
                data = null;
            }
            return data;
        }

        /// <summary>
        /// The exception lists of all included levels are applied to each level's bundles, so an
        /// exception listed under level b also drops a bundle with the same name from level a.
        /// </summary>
        private void removeExceptionBundles(ref List<string> bundles, List<string> levels)
        {
            if (_catalogue.bundles_exception == null)
            {
                return;
            }
            for (int i = 0; i < levels.Count; ++i)
            {
                var level = levels[i];
                if (!_catalogue.bundles_exception.ContainsKey(level))
                {
                    //skip, there are no bundles for remove
                    continue;
                }
                var exceptionsBundles = _catalogue.bundles_exception[level];
                // bundlesForLevel passes a copy, so the catalogue's own list stays whole.
                var removedCount = bundles.RemoveAll(x => exceptionsBundles.Contains(x));
                _log.LogFormat(LogTag, "removed '{0}' bundles for level '{1}' for bundles_exception group reason", removedCount, level);
            }
        }
    }


    /// <summary>
    /// Shape the parsed JSON is mapped into; bundles_exception starts as an empty map.
    /// </summary>
    public class BundlesCatalogue
    {
        public List<string> levels;
        public Dictionary<string, List<string>> bundles;
        public Dictionary<string, List<string>> bundles_exception = new Dictionary<string, List<string>>();
    }
}
