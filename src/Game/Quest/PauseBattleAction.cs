/*
 * Raises the "shot_paused" event with no payload and ends immediately, as a quest action. Its
 * counterpart ResumeBattleAction raises "shot_played".
 */
using Core;
using Game.Battle;

namespace Game.Quest
{
	[ActionData("pause_battle", "Battle/Pause")]
	public class PauseBattleActionData : BaseActionData
	{
		public override QuestActionType actionType
		{
			get
			{
				return QuestActionType.client;
			}
		}
	}

	[Action("pause_battle")]
	public class PauseBattleAction : BaseAction
	{
		private IEventDispatcher _eventDispatcher;

		public PauseBattleAction (ILog log, IEventDispatcher eventDispatcher) : base(log) 
		{
			_eventDispatcher = eventDispatcher;
		}

		override public void Execute(object actionData)
		{
			base.Execute(actionData);
			_eventDispatcher.executeEvent("shot_paused", null);
			actionEnd();
		}
	}
}
