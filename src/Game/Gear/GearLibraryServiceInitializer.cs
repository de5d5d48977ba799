/*
 * Registers GearLibrary with the IoC container as the provider of ISimpleLibrary<GearTemplate>.
 */
using Core;

namespace Game.Gear
{
	public class GearLibraryServiceInitializer : IServiceInitializer
	{
		public void registerServices(IIoC ioc)
		{
			ioc.register<ISimpleLibrary<GearTemplate>, GearLibrary>();
		}
	}
}
