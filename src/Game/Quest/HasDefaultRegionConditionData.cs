/*
 * Data for the default region condition; it has no fields of its own and only reports the client
 * action type.
 */
using Core;

namespace Game.Quest
{
	[ActionDataAttribute("has_default_region_condition", "Conditions/Has Default Region Condition", "")]
	public class HasDefaultRegionConditionData : BaseConditionData
    {
        public HasDefaultRegionConditionData()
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
