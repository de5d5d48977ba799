using Core;

namespace Data
{
    /// <summary>
    /// Registers the zip archiver that unpacks the dictionaries and the localization.
    /// </summary>
    public class DataServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IArchiver, IonicArchiver>();
        }
    }
}
