namespace Core
{
    /// <summary>
    /// Registers the core services: settings, events, the global buffer, ticks and the home thread.
    /// </summary>
    public class CoreServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISettings, Settings>();
            ioc.register<IEventDispatcher, EventDispatcher>();
            ioc.register<ISmartFactory<IEventDispatcher>, SmartFactory<IEventDispatcher, EventDispatcher>>();
            ioc.register<IGlobalBuffer, GlobalBuffer>();
            ioc.register<ITickTackManager, TickTackManager>();
            ioc.register<IHomeThreadHelper>(new ComponentFactory<IHomeThreadHelper, HomeThreadHelper>());
        }
    }
}
