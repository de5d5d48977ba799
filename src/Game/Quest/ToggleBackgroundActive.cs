/*
 * Quest action that finds the object named "ClickBackground" among all objects, enables or
 * disables its Button component as the data says, and then ends; a missing object is skipped.
 */
using Core;

namespace Game.Quest
{
	using UnityEngine.UI;

	[ActionAttribute("toggle_background_active")]
	public class ToggleBackgroundActive : BaseAction<ToggleBackgroundActiveData>
    {
        private const string BackgroudObjectName = "ClickBackground";

        public ToggleBackgroundActive(ILog log)
            : base(log)
        {
        }

		public override void Execute(object actionData)
		{
            base.Execute(actionData);

            var background = Platform.SceneUtils.objectByNameFromAll(BackgroudObjectName);
            if (background != null)
            {
                background.GetComponent<Button>().enabled = data.isActive;
            }

            actionEnd();
		}
	}
}
