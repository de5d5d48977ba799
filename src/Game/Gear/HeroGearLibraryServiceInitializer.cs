/*
 * Registers HeroGearLibrary with the IoC container as the provider of
 * ISimpleLibrary<HeroGearTemplate>.
 */
using Core;

namespace Game.Gear
{
	public class HeroGearLibraryServiceInitializer : IServiceInitializer
	{
		public void registerServices(IIoC ioc)
		{
			ioc.register<ISimpleLibrary<HeroGearTemplate>, HeroGearLibrary>();
		}
	}
}
