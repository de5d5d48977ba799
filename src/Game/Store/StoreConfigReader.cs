/*
 * Reads store_config.json as text from the writable storage and turns it into a StoreConfig
 * through the JSON-to-dictionary parser; each getConfig call reads and parses the file anew.
 */
using Common;
using Data;

namespace Game.Store
{
    public class StoreConfigReader : IStoreConfigReader
    {
        const string TemplatesFilePath = "store_config.json";

        private IWritableStorage       _storage;
        private IJsonToDictionary _jsonToDict;

        public StoreConfigReader(IWritableStorage storage, IJsonToDictionary jsonToDict)
        {
            _storage    = storage;
            _jsonToDict = jsonToDict;
        }

        public StoreConfig getConfig()
        {
            var configStr = _storage.readText(TemplatesFilePath);

            return _jsonToDict.parse(configStr, false).asObject<StoreConfig>();
        }
    }
}
