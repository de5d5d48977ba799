/*
 * Holds the data for the scenes loaded trigger. It has no fields and runs on the client.
 */
namespace Game.Quest
{
	[ActionData("scenes_loaded_trigger", "UI/Trigger/Scenes Loaded Trigger", "")]
	public class ScenesLoadedTriggerData : BaseActionData
	{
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
