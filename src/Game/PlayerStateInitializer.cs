/*
 * Registers PlayerState with the IoC container as the implementation of IPlayerState.
 */
using Core;

namespace Game
{
	public class PlayerStateInitializer: IServiceInitializer
	{
		public void registerServices(IIoC ioc)
		{
			ioc.register<IPlayerState, PlayerState>();
		}
	}
}
