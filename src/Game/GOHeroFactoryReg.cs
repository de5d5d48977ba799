/*
 * Registers GOHeroFactory as the container's implementation of IGOHeroFactory.
 */
using Core;

namespace Game
{
    public class GOHeroFactoryReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IGOHeroFactory, GOHeroFactory>();
        }
    }
}
