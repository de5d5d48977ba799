/*
 * Holds the mission id that the mission started trigger compares against loaded missions. It runs
 * on the client.
 */
namespace Game.Quest
{
	[ActionData("mission_started_trigger", "Other/Mission Started Trigger", "")]
	public class MissionStartedTriggerData : BaseActionData
	{
		[ActionField("Mission Id:", 0, 75)]
		public string missionId;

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
