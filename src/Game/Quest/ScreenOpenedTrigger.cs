/*
 * Waits for a screen, matched by part of its name, to become ready. In weak mode it first checks
 * whether the current screen already matches and is ready. Strong mode always waits for a
 * "screen_ready" event.
 */
using Platform;
using Core;
using GameGUI;

namespace Game.Quest
{
	[Action("open_screen_trigger")]
	public class ScreenOpenedTrigger : BaseTrigger
	{
		IGUIManager _guiManager;

		public ScreenOpenedTrigger(ILog log, IEventDispatcher eventDispatcher, IGUIManager guiManager)
			: base(log, eventDispatcher)
		{
			_guiManager = guiManager;
		}

		protected override string triggerName
		{
			get
			{
				return "screen_ready";
			}
		}

		public override void Execute(object actionData)
		{
			ScreenOpenedTriggerData data = actionData as ScreenOpenedTriggerData;
			if ( data.isStrongWait) // strong triger
			{
				base.Execute(actionData);
			}
			else // weak triger
			{
				// Weak wait: the current screen must both match the name part and be ready.
				// Otherwise the trigger waits as in strong mode.
				if (_guiManager.currentScreen.isRootOfPath(data.screenId) && _guiManager.currentScreen.isReady)
				{
					// With auto end off, the base trigger is started before actionEnd. With auto
					// end on, the action just ends without subscribing.
					if(!data.isAutoEnd)
					{
						base.Execute(actionData);
					}
					actionEnd();
				}
				else
				{
					base.Execute(actionData);
				}
			}
		}

		protected override void eventExecuted(object obj)
		{
			// A substring match, so a screenId of "shop" accepts any ready screen whose name
			// contains "shop".
			if (((string)obj).Contains((_actionData as ScreenOpenedTriggerData).screenId))
			{
				base.eventExecuted(obj);
			}
		}
    }
}
