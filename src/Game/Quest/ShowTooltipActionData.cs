/*
 * Data for the deprecated tooltip action: a target element path, a text locale id, and two flags
 * for fading other elements and for removing the fader, both on by default. It is still reported
 * as a client action.
 */
using Core;

namespace Game.Quest
{
	[ActionDataAttribute("show_tooltip", "UI/Show/Tooltip for UI element", "Show localized tooltip on id \"tooltip/tutorial/pvpButton\" for gameobject \"name\"")]
	public class ShowTooltipActionData : BaseActionData
    {
        [ActionFieldAttribute("Target element path:", 0, 75)]
        public string target;

        [ActionFieldAttribute("Text locale id:", 1, 75)]
        public string localeId;

		[ActionFieldAttribute("Fade other:", 4, 75)]
		public bool fadeOther = true;

		[ActionFieldAttribute("Remove fader:", 5, 75)]
		public bool removeFader = true;

        public ShowTooltipActionData()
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
