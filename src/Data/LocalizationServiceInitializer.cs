/*
 * Registers Localization as the implementation the container hands out for ILocalization.
 */
using Core;

namespace Data
{
    public class LocalizationServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ILocalization, Localization>();
        }
    }
}
