/*
 * Registers GameModeWatcher as the IoC implementation of IGameModeWatcher.
 */
namespace Game
{
	public class GameModeWatcherServiceInitializer : Core.IServiceInitializer
	{
		public GameModeWatcherServiceInitializer ( )
		{
			
		}

		public void registerServices ( Core.IIoC ioc )
		{
			// register
			ioc.register<IGameModeWatcher, GameModeWatcher> ( );
		}
	}
}
