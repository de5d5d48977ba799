/*
 * Holds the server command name that the server message trigger waits for. It runs on the client.
 */
namespace Game.Quest
{
	[ActionData("server_message_received", "Other/Server Message Trigger", "")]
	public class ServerMessageTriggerData : BaseActionData
	{
		[ActionField("Message name:", 0, 75)]
		public string messageName;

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
