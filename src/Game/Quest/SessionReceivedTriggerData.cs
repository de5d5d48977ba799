/*
 * Holds the minimum session number that the session received trigger checks. The trigger runs on
 * the client.
 */
namespace Game.Quest 
{
	[ActionData("session_received_trigger", "Other/Trigger/Session Received Trigger", "")]
	public class SessionReceivedTriggerData : BaseActionData 
	{
		[ActionField("Session:", 0, 75)]
		public int session;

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
