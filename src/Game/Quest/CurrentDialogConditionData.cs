/*
 * Data for the current dialog condition: the dialog name to match against the current window, left
 * empty to require that no window exists; client action.
 */
using Core;

namespace Game.Quest
{
	[ActionDataAttribute("current_dialog_condition", "Conditions/Current Dialog Condition", "")]
    public class CurrentDialogConditionData : BaseConditionData
    {
        [ActionFieldAttribute("Dialog Name:", 0, 75)]
        public string dialogName;

        public CurrentDialogConditionData()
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
