/*
 * Ends when the "sequence_end" event fires. The override passes every event straight to the base
 * trigger.
 */
using Core;

namespace Game.Quest 
{
	[Action("sequence_end_trigger")]
	public class SequenceEndTrigger : BaseTrigger 
	{
		public SequenceEndTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
		{
		}

		protected override string triggerName 
		{
			get 
			{
				return "sequence_end";
			}
		}

		protected override void eventExecuted(object obj)
		{
			base.eventExecuted(obj);
		}
	}
}
