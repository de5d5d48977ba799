/*
 * Registers ChestsController as the container's implementation of IChestsController.
 */
using Core;

public class ChestsControllerReg : IServiceInitializer
{
    public void registerServices(IIoC ioc)
    {
        ioc.register<IChestsController, ChestsController>();
    }
}
