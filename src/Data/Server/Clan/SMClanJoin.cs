/*
 * Message for the clan_join command; the clan id is sent under the argument key "clan_id".
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
	public class SMClanJoin : SMBase
	{
		public const string CommandName = "clan_join";

		public readonly Dictionary<string, object> args;

		public SMClanJoin(string clan_id) : base(CommandName) {
			args = new Dictionary<string, object>();
			args.Add("clan_id", clan_id);
		}
	}
}
