/*
 * Builds clan_event_claim_rewards; the identifier goes into the event_ident field of a typed args
 * object, shaped like clan_event_activate's.
 */
namespace Data.Server.Clan
{
	public class SMClanEventClaimReward: SMBase
	{
		public new const string CommandName = "clan_event_claim_rewards";
		
		public EventClaimArgs args;

		public class EventClaimArgs
		{
			public string event_ident;
		}

		public SMClanEventClaimReward(string ident): base(CommandName)
		{
			args = new EventClaimArgs {event_ident = ident};
		}
	}
}
