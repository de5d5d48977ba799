/*
 * Holds the scene name that the try open scene trigger compares with event payloads. It runs on
 * the client.
 */
namespace Game.Quest 
{
	[ActionData("try_open_scene_trigger", "Other/Try Open Scene Trigger", "")]
	public class TryOpenSceneTriggerData : BaseActionData 
	{
	[ActionField("Scene name:", 0, 75)]
	public string sceneName;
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
