/*
 * Deprecated trigger: Execute logs an error and ends the action at once, without subscribing to
 * any event.
 */
using Core;

namespace Game.Quest
{
	[Action("open_otherui_trigger")]
	public class OtherUIOpenedTrigger : BaseTrigger
	{
		public OtherUIOpenedTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
		{
		}

		public override void Execute(object actionData)
		{
			_log.LogError(SubTag, "this action is deprecated");

			actionEnd();
		}
	}
}
