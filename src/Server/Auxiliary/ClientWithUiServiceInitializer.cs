/*
 * Registers ClientWithUI as the container's IClientWithUI implementation.
 */
using Core;
using Server;

namespace Server.Auxiliary {
	public class ClientWithUIServiceInitializer : IServiceInitializer {
		public void registerServices(IIoC ioc) {
			ioc.register<IClientWithUI, ClientWithUI>();
		}
	}
}
