/*
 * Registers InteractChecker as the container's implementation of IInteractChecker.
 */
using Core;

public class InteractCheckerReg : IServiceInitializer
{
    public void registerServices(IIoC ioc)
    {
        ioc.register<IInteractChecker, InteractChecker>();
    }
}
