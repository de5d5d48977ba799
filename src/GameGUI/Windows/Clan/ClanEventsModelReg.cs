/*
 * Registers ClanEventsModel as the implementation behind IClanEventsModel in the IoC container.
 */
#pragma warning disable 1591

using Core;
using Game.Chat;

namespace GameGUI.Windows.Clan
{
    public class ClanEventsModelReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IClanEventsModel, ClanEventsModel>();
        }
    }
}
