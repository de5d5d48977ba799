/*
 * Reads a text file through the given storage and parses it into a dictionary. It can then map the
 * dictionary onto an object type, logging and returning null when reading or parsing fails.
 */
using Common;
using System.Collections.Generic;

namespace Platform.Storage {
    public class SimpleStorage : ISimpleStorage {
        private const string LogTag = "SimpleStorage";
        private readonly ILog _log;
        private readonly IStorage _storage;
        private readonly IJsonToDictionary _jsonToDictionary;

        public SimpleStorage(ILog log, IStorage storage, IJsonToDictionary jsonToDictionary) {
            _log = log;
            _storage = storage;
            _jsonToDictionary = jsonToDictionary;
        }

        public Dictionary<string, object> readJson(string fileName) {
            string str = _storage.readText(fileName);
            // An empty file is treated like a missing one and is logged as unreadable.
            if (string.IsNullOrEmpty(str)) {
                _log.LogErrorFormat(LogTag, "Can't read file '{0}'!", fileName);
                return null;
            }
            Dictionary<string, object> dictionary = _jsonToDictionary.parse(str, false);
            if (dictionary == null) {
                _log.LogErrorFormat(LogTag, "Can't parse file '{0}'!", fileName);
                return null;
            }
            return dictionary;
        }

        /// <summary>
        /// Null from readJson is passed through, so callers can tell a missing file from a parse
        /// failure only through the log.
        /// </summary>
        public T readObject<T>(string fileName) where T : class, new() {
            Dictionary<string, object> dict = readJson(fileName);
            if (dict == null) {
                return null;
            }
            return MergeObjectUtility.asObject<T>(dict);
        }
    }
}
