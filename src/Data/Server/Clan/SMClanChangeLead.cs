/*
 * Message for the clan_change_leader command; the user id is sent under the argument key
 * "target_id".
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
	public class SMClanChangeLead : SMBase
	{
		public const string CommandName = "clan_change_leader";

		public readonly Dictionary<string, object> args;

		public SMClanChangeLead(string user_id) : base(CommandName) {
			args = new Dictionary<string, object>();
			args.Add("target_id", user_id);
		}
	}
}
