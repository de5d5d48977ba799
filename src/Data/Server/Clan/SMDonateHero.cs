/*
 * Builds clan_donate_hero with request_id and count in args, both passed through unchecked, so a
 * zero or negative count is sent unchanged.
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{

	public class SMDonateHero : SMBase
	{

		public new const string CommandName = "clan_donate_hero";

		public readonly Dictionary<string, object> args;

		public SMDonateHero(string request_id, int count): base(CommandName)
		{
			args = new Dictionary<string, object>();
			args.Add("request_id", request_id);
			args.Add("count", count);
		}

	}

}
