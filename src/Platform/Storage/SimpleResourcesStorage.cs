/*
 * Binds SimpleStorage's JSON reading to a read-only IStorage under the resources storage
 * interface.
 */
namespace Platform.Storage {
    public class SimpleResourcesStorage : SimpleStorage, ISimpleResourcesStorage {
        public SimpleResourcesStorage(ILog log, IStorage storage, IJsonToDictionary jsonToDictionary)
            : base(log, storage, jsonToDictionary) {
        }
    }
}
