/*
 * Holds the name of the object whose interaction the interact-with-object trigger blocks and waits
 * for. It runs on the client.
 */
namespace Game.Quest
{
	[ActionData("interact_with_object_trigger", "Other/Interact With Object Trigger", "")]
	public class InteractWithObjectTriggerData : BaseActionData
	{
		[ActionField("Object Name:", 0, 75)]
		public string objectName;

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
