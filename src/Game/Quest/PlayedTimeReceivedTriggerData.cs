/*
 * Holds the played time threshold compared with the current date minus the registration date. The
 * trigger runs on the client.
 */
namespace Game.Quest
{
	[ActionData("played_time_received_trigger", "Other/Trigger/Played Time Received Trigger", "")]
	public class PlayedTimeReceivedTriggerData : BaseActionData
	{
		[ActionField("Played Time:", 0, 75)]
		public int playedTime;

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
