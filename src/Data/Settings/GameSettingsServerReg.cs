/*
 * Registers GameSettingsServerGetter as the implementation the container hands out for
 * IGameSettingsServer.
 */
using Core;

namespace Data.Settings
{
    public class GameSettingsServerReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IGameSettingsServer, GameSettingsServerGetter>();
        }
    }
}
