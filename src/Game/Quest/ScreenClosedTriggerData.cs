/*
 * Holds the id of the screen whose closing the screen closed trigger waits for. It runs on the
 * client.
 */
namespace Game.Quest
{
	[ActionData("close_screen_trigger", "UI/Trigger/Close Screen Trigger", "")]
	public class ScreenClosedTriggerData : BaseActionData
	{
		[ActionField("Screen Id:", 0, 75)]
		public string screenId;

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
