/*
 * Registers ClanWarModel as the container's IClanWarModel implementation.
 */
using Core;

namespace Game.Clan.ClanWar
{
    public class ClanWarModelReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<IClanWarModel, ClanWarModel>();
        }
    }
}
