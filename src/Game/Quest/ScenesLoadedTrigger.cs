/*
 * Ends when the "SceneMapper.ScenesLoaded" event fires, keeping the base trigger's handling with
 * no payload check.
 */
using Core;

namespace Game.Quest 
{
	[Action("scenes_loaded_trigger")]
	public class ScenesLoadedTrigger : BaseTrigger 
	{
		public ScenesLoadedTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
		{
		}

		protected override string triggerName
		{
			get
			{
				return "SceneMapper.ScenesLoaded";
			}
		}
	}
}
