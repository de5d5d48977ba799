/*
 * Binds IMapObjectAggregator to MapObjectAggregator in the container when its services are
 * registered.
 */
using Core;

namespace Game.MapObjects
{
    public class MapObjectAggregatorReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IMapObjectAggregator, MapObjectAggregator>();
        }
    }
}
