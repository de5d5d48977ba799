/*
 * Waits for a click on a UI element found by path. It attaches an AddButtonListener that calls
 * actionEnd on click, and can first clear the button's existing click listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using Platform;
using GameGUI;

namespace Game.Quest
{
	[Action("interact_with_ui_trigger")]
	public class InteractWithUITrigger : BaseAction
	{
		private GameObject _target;

        public InteractWithUITrigger(ILog log):base(log)
        {
		}

		public override void Execute(object actionData)
		{
			base.Execute(actionData);
			InteractWithUITriggerData data = (_actionData as InteractWithUITriggerData);

			_target = getTargetOrFinish(data.target) as GameObject;
			// If the lookup yields no GameObject, Execute stops here without attaching anything.
			if (_target == null)
				return;

			Button button = _target.GetComponent<Button>();
			// An element without a Button can never be clicked, so the error is logged and the
			// action ends instead of waiting.
			if (button == null)
			{
				_log.LogError(LogTag, "element has no Button component");

				actionEnd();

				return;
			}

			if (data.isRemoveListeners)
			{
				button.onClick.RemoveAllListeners();
			}

			_target.AddComponent<AddButtonListener>().init(button, actionEnd);
		}

		protected override void actionEnd()
		{
			// Unity's bool check is false for null and for destroyed objects, so removal only runs
			// on a live target.
			if(_target)
			{
				_target.removeComponent<AddButtonListener>(true);
			}

			base.actionEnd();
		}
    }
}
