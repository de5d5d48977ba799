/*
 * Configures the UI interaction trigger. target is the element path, and isRemoveListeners clears
 * the button's existing click actions before waiting.
 */
namespace Game.Quest
{
	[ActionData("interact_with_ui_trigger", "UI/Trigger/Interact With UI Trigger", "")]
	public class InteractWithUITriggerData : BaseActionData
	{
		[ActionField("Target path:", 0, 75)]
		public string target;

		[ActionField("Cancel button actions:", 1, 75)]
		public bool isRemoveListeners;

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
