/*
 * Raises the "shot_played" event with no payload and ends immediately, as a quest action; it is
 * the counterpart of PauseBattleAction's "shot_paused".
 */
using Core;
using Game.Battle;

namespace Game.Quest
{
	[ActionData("resume_battle", "Battle/Resume")]
	public class ResumeBattleActionData : BaseActionData
	{
		public override QuestActionType actionType
		{
			get
			{
				return QuestActionType.client;
			}
		}
	}

	[Action("resume_battle")]
	public class ResumeBattleAction : BaseAction
	{
		private IEventDispatcher _eventDispatcher;

		public ResumeBattleAction (ILog log, IEventDispatcher eventDispatcher) : base(log) 
		{
			_eventDispatcher = eventDispatcher;
		}

		override public void Execute(object actionData)
		{
			base.Execute(actionData);
			_eventDispatcher.executeEvent("shot_played", null);
			actionEnd();
		}
	}
}
