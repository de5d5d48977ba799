/*
 * Holds the minimum team size that the team quantity change trigger waits for. It runs on the
 * client.
 */
namespace Game.Quest
{
	[ActionData("team_quantity_change", "Other/Team Quantity Change", "")]
	public class PreviewTeamQuantityChangeTriggerData : BaseActionData
	{
		[ActionField("Team Quantity:", 0, 75)]
		public int teamQuantity;
		#region implemented abstract members of BaseActionData

		public override QuestActionType actionType
		{
			get
			{
				return QuestActionType.client;
			}
		}

		#endregion
	}
}
