/*
 * Message for the clan_reduce command; the user id is sent under the argument key "target_id".
 */
using System.Collections.Generic;
namespace Data.Server.Clan
{
	public class SMClanReduce : SMBase
	{
		public const string CommandName = "clan_reduce";

		public readonly Dictionary<string, object> args;

		public SMClanReduce(string user_id) : base(CommandName) {
			args = new Dictionary<string, object>();
			args.Add("target_id", user_id);
		}
	}
}
