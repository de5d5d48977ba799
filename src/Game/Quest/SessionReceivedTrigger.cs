/*
 * Ends at once if the controller's session number is at least the configured session. The check
 * runs only in Execute, so otherwise the action stays running.
 */
namespace Game.Quest 
{
	[Action("session_received_trigger")]
	public class SessionReceivedTrigger : BaseAction<SessionReceivedTriggerData> 
	{
		private IGameController _gameController;

		public SessionReceivedTrigger(ILog log, IGameController gameController): base(log)
		{
			_gameController = gameController;
		}

		public override void Execute(object actionData)
		{
			base.Execute(actionData);

			if (_gameController.sessionNumber >= data.session) 
			{
				actionEnd();
			}
		}
	}
}
