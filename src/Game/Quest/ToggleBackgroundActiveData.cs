/*
 * Data for the background toggle action: a single flag that sets whether the click background's
 * button is enabled; it runs on the client.
 */
using Core;
using Data;

namespace Game.Quest
{
	[ActionDataAttribute("toggle_background_active", "UI/Toggle Background Active", "")]
	public class ToggleBackgroundActiveData : BaseActionData
    {
        [ActionFieldAttribute("Is Active:", 0, 75)]
        public bool isActive;

        public ToggleBackgroundActiveData()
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
