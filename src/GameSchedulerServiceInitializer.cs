using Core;

/// <summary>
/// Registers the scheduler and the timer that GameSchedulerHelper ticks each frame.
/// </summary>
public class GameSchedulerServiceInitializer : IServiceInitializer
{
    public void registerServices(IIoC ioc)
    {
        ioc.register<IScheduler, GameScheduler>();
        ioc.register<ITimer, GameTimer>();
    }
}
