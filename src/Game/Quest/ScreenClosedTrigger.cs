/*
 * Waits for "screen_closed" and passes it on only when the string payload equals the configured
 * screen id exactly.
 */
using Core;

namespace Game.Quest
{
	[Action("close_screen_trigger")]
	public class ScreenClosedTrigger : BaseTrigger
	{
		public ScreenClosedTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
		{
		}

		protected override string triggerName
		{
			get
			{
				return "screen_closed";
			}
		}

		protected override void eventExecuted(object obj)
		{
			if ((_actionData as ScreenClosedTriggerData).screenId == (obj as string))
			{
				base.eventExecuted(obj);
			}
		}
	}
}
