/*
 * Waits for "mission_loaded" and passes it on only when the string payload equals the configured
 * mission id. A non-string payload becomes null and matches only a null id.
 */
using Core;

namespace Game.Quest
{
	[Action("mission_started_trigger")]
	public class MissionStartedTrigger : BaseTrigger
	{
		public MissionStartedTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
		{
		}

		protected override string triggerName
		{
			get
			{
				return "mission_loaded";
			}
		}

		protected override void eventExecuted(object obj)
		{
			if((obj as string) == (_actionData as MissionStartedTriggerData).missionId)
			{
				base.eventExecuted(obj);
			}
		}
	}
}
