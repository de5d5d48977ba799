/*
 * Registers GameEffects as the IoC implementation of IGameEffects.
 */
using Core;

public class GameEffectsReg : IServiceInitializer
{
    public void registerServices(IIoC ioc)
    {
        ioc.register<IGameEffects, GameEffects>();
    }
}
