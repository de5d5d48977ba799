/*
 * Data for the last story condition: the name compared against each active episode of every active
 * mission; the condition runs on the client.
 */
using Core;

namespace Game.Quest
{
	[ActionDataAttribute("last_story_condition", "Conditions/Last Story", "")]
    public class LastStoryConditionData : BaseConditionData
    {
        [ActionFieldAttribute("Mission Name:", 0, 75)]
        public string missionName;

        public LastStoryConditionData()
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
