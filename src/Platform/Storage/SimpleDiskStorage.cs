/*
 * Binds SimpleStorage's JSON reading to writable disk storage under its own service interface.
 */
namespace Platform.Storage {
    public class SimpleDiskStorage : SimpleStorage, ISimpleDiskStorage {
        public SimpleDiskStorage(ILog log, IWritableStorage storage, IJsonToDictionary jsonToDictionary)
            : base(log, storage, jsonToDictionary) {
        }
    }
}
