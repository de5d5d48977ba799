/*
 * Registers ClanEventLibrary as the library of clan event templates.
 */
using Core;

namespace Game.Clan.Event
{
	public class ClanEventLibraryServiceInitializer : IServiceInitializer
	{
		public void registerServices (IIoC ioc)
		{
			ioc.register<ISimpleLibrary<ClanEventTemplate>, ClanEventLibrary>();
		}
	}
}
