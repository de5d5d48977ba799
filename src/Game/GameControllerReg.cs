/*
 * Registers GameController as the container's implementation of IGameController.
 */
using Core;

namespace Game
{
    public class GameControllerReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IGameController, GameController>();
        }
    }
}
