/*
 * Binds both the stat service and the stat data aggregator to their implementations when services
 * are registered.
 */
using Core;

namespace Game.Stat
{
    public class StatServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IStat, Stat>();
            ioc.register<IStatDataAggregator, StatDataAggregator>();
        }
    }
}
