/*
 * Holds the data for the sequence end trigger. It has no fields and runs on the client.
 */
namespace Game.Quest 
{

	[ActionData("sequence_end_trigger", "Other/Sequence End Trigger", "")]
	public class SequenceEndTriggerData : BaseActionData 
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
