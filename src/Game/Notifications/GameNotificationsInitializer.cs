/*
 * On first start it cancels local notifications and settles push availability, and when the app is
 * suspended it reschedules every notification.
 */
namespace Game.Notifications {
	using Core;
	using Data.GameObjects;
	using Data.Settings;
	using Platform.Notifications;
	using GameGUI;
	

	public static class GameNotificationsInitializer  {

		[InitOnFirstStartHomeThread]
		public static void init () {
			var dispatcher = TheGame.ioc.getClass<IEventDispatcher>(false);
			IGameNotifications notifications = TheGame.ioc.getClass<IGameNotifications>(false);
			INotificationCenter notificationCenter = TheGame.ioc.getClass<INotificationCenter>(false);
			IGameController controller = TheGame.ioc.getClass<IGameController>(false);
			IGameSettings gameSettings = TheGame.ioc.getClass<IGameSettings>(false);

			notifications.cancelAllLocalNotifications();
			var pushNotificationsAvailability = controller.pushNotificationAvailability;
			
			// On the very first run, availability is set to true and saved unless the platform
			// reports notifications disabled. register is not called on that run. Later runs
			// register when availability is true and unregister otherwise.
			bool everInitialized = pushNotificationsAvailability.HasValue;

			if(!everInitialized) {
				if(!notificationCenter.isNotificationsDisabled()) {
					controller.pushNotificationAvailability = true;
					pushNotificationsAvailability = true;
					gameSettings.save();
				}
			}

			if(everInitialized) {
				if(pushNotificationsAvailability.HasValue && pushNotificationsAvailability.Value) {
					notifications.register();
				} else {
					notifications.unregister();
				}
			}
		}
		
		[onApplicationSuspend]
		public static void onApplicationSuspendHandler() {
			IGameNotifications notifications = TheGame.ioc.getClass<IGameNotifications>(false);
			notifications.rescheduleAllNotifications();
		}
	}
}
