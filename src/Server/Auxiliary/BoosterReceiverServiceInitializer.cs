/*
 * Registers RecompenseAccruer as the container's IRecompenseAccruer implementation.
 */
namespace Server.Auxiliary {
	using Core;
	public class BoosterReceiverServiceInitializer : IServiceInitializer {
		public void registerServices(IIoC ioc) {
			ioc.register<IRecompenseAccruer, RecompenseAccruer>();
		}
	}
}
