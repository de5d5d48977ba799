/*
 * Listens for "level_up" and ends only when the event's integer payload equals the configured
 * level exactly.
 */
using Core;

namespace Game.Quest
{
    [Action("level_received_trigger")]
    public class LevelReceivedTrigger : BaseTrigger
    {
        public LevelReceivedTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
        {
        }

        protected override string triggerName
        {
            get
            {
                return "level_up";
            }
        }

        protected override void eventExecuted(object obj)
		{
			// An exact match: with a configured level of 5, a level_up for 6 is ignored.
			if((int)obj == (_actionData as LevelReceivedTriggerData).level)
			{
				base.eventExecuted(obj);
			}
        }
	}
}
