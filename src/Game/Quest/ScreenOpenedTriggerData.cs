/*
 * Configures the screen opened trigger. screenId is a part of the screen name, and isAutoEnd
 * defaults to true and also backs isActionAutoEnd. isStrongWait skips the check of the screen
 * already open and always waits for the event.
 */
namespace Game.Quest
{
	[ActionData("open_screen_trigger", "UI/Trigger/Open Screen Trigger", "")]
	public class ScreenOpenedTriggerData : BaseActionData
	{
		[ActionField("Screen name part:", 0, 75)]
		public string screenId;

		[ActionField("Auto end", 1, 75)]
		public bool isAutoEnd = true;

		[ActionField("Strong wait for open:", 2, 75)]
		public bool isStrongWait;

		#region implemented abstract members of BaseActionData

		public override QuestActionType actionType
		{
			get
			{
				return QuestActionType.client;
			}
		}

		/// <summary>
		/// Reports the editor's auto end setting, so this trigger can be set not to auto end.
		/// </summary>
		public override bool isActionAutoEnd 
		{
			get
			{
				return isAutoEnd;
			}
		}
		#endregion
	}
}
