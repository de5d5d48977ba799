/*
 * Builds clan_get_profile and names the clan by its string id under clan_id in a one-entry args
 * dictionary.
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
	public class SMGetClanProfile : SMBase
	{
		public new const string CommandName = "clan_get_profile";
		
		public readonly Dictionary<string, object> args;

		public SMGetClanProfile(string clan_id) : base (CommandName)
		{
			args = new Dictionary<string, object>();
			args.Add("clan_id", clan_id);
		}
	}
}
