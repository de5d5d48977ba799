/*
 * Holds the hero count for the heroes recovery trigger, which runs on the client. A count of 0
 * waits for no recovering heroes.
 */
namespace Game.Quest
{
	[ActionData("heroes_recovery_trigger", "Other/Heroes Recovery Trigger", "")]
	public class HeroesRecoveryTriggerData : BaseActionData
	{
		[ActionField("Heroes Count:", 0, 75)]
		public int heroesCount;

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
