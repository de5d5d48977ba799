/*
 * Quest action that fades a UI element in or out over the duration from its data and ends the
 * action only when the fade's completion callback runs.
 */
using UnityEngine;
using Core;
using Data;
using GameGUI;
using GameGUI.Animations;

namespace Game.Quest
{
	[ActionAttribute("ui_elem_visible")]
	public class ToggleUIElementVisibleAction : BaseAction
    {
		private IGUIAnimation _guiAnimation;

		public ToggleUIElementVisibleAction(IGUIAnimation guiAnimation, ILog log)
            : base(log)
        {
			_guiAnimation = guiAnimation;
        }

        public override void Execute(object actionData)
        {
            base.Execute(actionData);
            
			ToggleUIElementVisibleActionData data = actionData as ToggleUIElementVisibleActionData;
			GameObject target = getTargetOrFinish(data.target) as GameObject;

            if (target == null)
            {
                return;
            }


            // actionEnd is passed as onComplete, so the quest waits for the animation instead of
            // ending at once.
            _guiAnimation.fadeObject(new FaderSettings()
            {
                target = target,
                isFadeIn = data.toVisible,
                time = data.duration,
                onComplete = () => actionEnd()
            });
		}
	}
}
