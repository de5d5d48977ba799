/*
 * Registers ModelsScheduleUpdater as the implementation of IModelsScheduleUpdater in the IoC
 * container.
 */
using Core;

public class ModelsScheduleUpdaterServiceInitializer : IServiceInitializer
{
    public void registerServices(IIoC ioc)
    {
        ioc.register<IModelsScheduleUpdater, ModelsScheduleUpdater>();
    }
}
