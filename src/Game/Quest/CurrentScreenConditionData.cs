/*
 * Data for the current screen condition: the screen name compared with the current screen's name,
 * with the condition reported as a client action.
 */
using Core;

namespace Game.Quest
{
	[ActionDataAttribute("current_screen_condition", "Conditions/Current Screen Condition", "")]
    public class CurrentScreenConditionData : BaseConditionData
    {
        [ActionFieldAttribute("Screen Name:", 0, 75)]
        public string screenName;

        public CurrentScreenConditionData()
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
