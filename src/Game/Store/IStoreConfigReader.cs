/*
 * Declares a single read of the store configuration.
 */
namespace Game.Store
{
    public interface IStoreConfigReader
    {
        StoreConfig getConfig();
    }
}
