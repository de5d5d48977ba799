/*
 * Keeps the UI id field for the deprecated close UI trigger, which ends immediately and never
 * reads it.
 */
namespace Game.Quest
{
	[ActionData("close_otherui_trigger", "UI/Trigger/Close UI Trigger", "")]
	public class OtherUIClosedTriggerData : BaseActionData
	{
		[ActionField("UI Id:", 0, 75)]
		public string uiId;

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
