/*
 * Data for the visibility fade: the element path, whether it fades in (true) or out (false), and
 * the fade duration; the action runs on the client.
 */
using Core;

namespace Game.Quest
{
	[ActionDataAttribute("ui_elem_visible", "UI/Animate UI element visibility", "Show/hide element with animation fade in/out")]
    public class ToggleUIElementVisibleActionData : BaseActionData
    {
        [ActionFieldAttribute("Target element path:", 0, 75)]
        public string target;

        [ActionFieldAttribute("To visible:", 1, 75)]
        public bool toVisible;

		/// <summary>
		/// One second unless set in the editor; passed as FaderSettings.time.
		/// </summary>
		[ActionFieldAttribute("Effect duration:", 2, 75)]
		public float duration = 1.0f;

        public ToggleUIElementVisibleActionData()
            : base()
        {
            // empty constructor for work with Windows8 platform
        }

		public override QuestActionType actionType
		{
			get
			{
				return QuestActionType.client;
			}
		}
    }
}
