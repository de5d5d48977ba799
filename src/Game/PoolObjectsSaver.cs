using Core;

namespace Game
{
    public class PoolObjectsSaverReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IPoolObjectsSaver, PoolObjectsSaver>();
        }
    }

    /// <summary>
    /// The pooled-objects keeper GameController takes; it keeps nothing yet, since nothing calls it.
    /// </summary>
    public class PoolObjectsSaver : IPoolObjectsSaver
    {
    }
}
