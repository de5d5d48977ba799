/*
 * Registers GameSettings as the implementation the container hands out for IGameSettings.
 */
using Core;

namespace Data.Settings
{
    public class GameSettingsServiceInitializer : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IGameSettings, GameSettings>();
        }
    }
}
