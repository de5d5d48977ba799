/*
 * Builds clan_init_hero_request with the given hero id under hero_id as its only argument.
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
	public class SMInitRequest : SMBase
	{
		public new const string CommandName = "clan_init_hero_request";

		public readonly Dictionary<string, object> args;

		public SMInitRequest(string hero_id): base(CommandName)
		{
			args = new Dictionary<string, object>();
			args.Add("hero_id", hero_id);
		}
	}
}
