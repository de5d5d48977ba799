/*
 * Data for the one-interactive-element action: the fuzzy path of the element to keep clickable and
 * an offset applied to the highlight particle's anchored position; client action.
 */
using Core;

namespace Game.Quest
{
	[ActionDataAttribute("ui_elem_only_interactive", "UI/One Element Interactive", "")]
	public class ToggleOnlyUIElementInteractiveActionData : BaseActionData
    {
        [ActionFieldAttribute("Target element path:", 0, 75)]
        public string target;

		[ActionFieldAttribute("Effect offset:", 1, 75)]
		public Data.Position2D effectOffset = new Data.Position2D();

        public ToggleOnlyUIElementInteractiveActionData()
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
