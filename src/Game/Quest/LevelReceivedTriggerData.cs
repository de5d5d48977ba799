/*
 * Holds the player level that the level received trigger waits for. The trigger runs on the
 * client.
 */
namespace Game.Quest 
{
	[ActionData("level_received_trigger", "Other/Trigger/Level Received Trigger", "")]
	public class LevelReceivedTriggerData : BaseActionData 
	{
		[ActionField("Level:", 0, 75)]
		public int level;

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
