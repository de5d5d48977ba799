/*
 * Registers GameModel as the container's implementation of IGameModel.
 */
using Core;

namespace Game
{
    public class GameModelReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IGameModel, GameModel>();
        }
    }
}
