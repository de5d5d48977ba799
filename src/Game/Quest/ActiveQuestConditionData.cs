/*
 * Data for the active quest condition: the quest name that is looked up among the player's current
 * quests, with the condition reported as a client action.
 */
using Core;

namespace Game.Quest
{
	[ActionDataAttribute("active_quest_condition", "Conditions/Active Quest", "Проверяет на активность указанный квест")]
    public class ActiveQuestConditionData : BaseConditionData
    {
        [ActionFieldAttribute("Quest Name:", 0, 75)]
        public string questName;

        public ActiveQuestConditionData()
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
