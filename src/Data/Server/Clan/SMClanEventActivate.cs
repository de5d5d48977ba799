/*
 * Builds clan_event_activate and carries the event identifier in a typed args object with a single
 * event_ident field, not in a dictionary.
 */
namespace Data.Server.Clan
{
	public class SMClanEventActivate: SMBase
	{
		public new const string CommandName = "clan_event_activate";
		
		public EventActivateArgs args;

		public class EventActivateArgs
		{
			public string event_ident;
		}

		public SMClanEventActivate(string ident): base(CommandName)
		{
			args = new EventActivateArgs {event_ident = ident};
		}
	}
}
