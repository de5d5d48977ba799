/*
 * Binds IGameNotifications to GameNotifications in the container.
 */
namespace Game.Notifications {
	using Core;
	
	public class GameNotificationsServiceInitializer : IServiceInitializer {
		
		public void registerServices (IIoC ioc) {
			ioc.register<IGameNotifications, GameNotifications>();
		}
	}
}
