/*
 * Ends when the gap between the controller's current date and registration date reaches the
 * configured played time. The check runs only once, in Execute, so otherwise the action stays
 * running.
 */
namespace Game.Quest 
{
	[Action("played_time_received_trigger")]
	public class PlayedTimeReceivedTrigger : BaseAction<PlayedTimeReceivedTriggerData> 
	{
		private IGameController _gameController;

		public PlayedTimeReceivedTrigger(ILog log, IGameController gameController):base(log)
		{
			_gameController = gameController;
		}

		public override void Execute(object actionData)
		{
			base.Execute(actionData);

			if (_gameController.nowDate - _gameController.regDate >= data.playedTime) 
			{
				actionEnd();
			}
		}
	}
}
