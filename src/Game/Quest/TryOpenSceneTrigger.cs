/*
 * Waits for "try_open_screen" and passes it on only when the string payload equals the configured
 * scene name exactly.
 */
using Core;

namespace Game.Quest 
{
	[Action("try_open_scene_trigger")]
	public class TryOpenSceneTrigger : BaseTrigger 
	{
		public TryOpenSceneTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
		{
		}

		protected override string triggerName 
		{
			get 
			{
				return "try_open_screen";
			}
		}

		protected override void eventExecuted(object obj)
		{
			if((obj as string) == (_actionData as TryOpenSceneTriggerData).sceneName)
			{
				base.eventExecuted(obj);
			}
		}
	}
}
