/*
 * Registers HeroesLibrary as the container's implementation of IHeroesLibrary.
 */
using Core;

namespace Game
{
    public class HeroesLibraryReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IHeroesLibrary, HeroesLibrary>();
        }
    }
}
