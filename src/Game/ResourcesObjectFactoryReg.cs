/*
 * Binds both the resources object factory and the particle player to their implementations in a
 * single initializer.
 */
using Core;

namespace Game
{
    public class ResourcesObjectFactoryReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IResourcesObjectFactory, ResourcesObjectFactory>();
            ioc.register<IParticlePlayer, ParticlePlayer>();
        }
    }
}
