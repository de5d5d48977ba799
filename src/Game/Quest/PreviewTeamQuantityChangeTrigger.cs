/*
 * Ends when the team holds at least the configured number of heroes. Execute checks the player
 * state first. Otherwise the trigger waits for "preview_team_change" events whose string-array
 * payload is long enough.
 */
using Core;

namespace Game.Quest
{
	[Action("team_quantity_change")]
	public class PreviewTeamQuantityChangeTrigger : BaseTrigger
	{
		public PreviewTeamQuantityChangeTrigger(ILog log, IEventDispatcher eventDispatcher) : base(log, eventDispatcher)
		{
		}
		protected override string triggerName
		{
			get
			{
				return "preview_team_change";
			}
		}

		public override void Execute(object actionData)
		{
			var data = actionData as PreviewTeamQuantityChangeTriggerData;
			var state = TheGame.ioc.getClass<IPlayerState>(false) as IPlayerState;
			// When the count is already met, base.eventExecuted is called directly with null. This
			// skips the override's length check, which reads the payload array.
			if (state.state.heroes.team.Count >= data.teamQuantity)
				base.eventExecuted(null);
			else
				base.Execute(actionData);
		}
			
		protected override void eventExecuted(object obj)
		{
			string[] list = (obj as string[]);

			// With teamQuantity 3, a payload of 3 ids passes and a payload of 2 is ignored.
			if (list.Length >= (_actionData as PreviewTeamQuantityChangeTriggerData).teamQuantity)
			{
				base.eventExecuted(obj);
			}
		}
	}
}
