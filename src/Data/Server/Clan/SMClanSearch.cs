/*
 * Builds clan_search with all six filters always present in args, unlike user_search; a null
 * region or name is sent as a null value rather than left out.
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
	public class SMClanSearch: SMBase
	{
		public new const string CommandName = "clan_search";

		public readonly Dictionary<string, object> args;

		public SMClanSearch(int rating, int size, string region, int page, string name, int available): base(CommandName)
		{
			args = new Dictionary<string, object>();
			args.Add("rating", rating);
			args.Add("size", size);
			args.Add("region", region);
			args.Add("page", page);
			args.Add("available", available);
			args.Add("name", name);
		}
	}
}
