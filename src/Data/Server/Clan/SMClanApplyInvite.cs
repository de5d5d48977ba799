/*
 * Builds clan_invite_apply with a one-entry args dictionary holding the clan id under clan_id; a
 * null id is stored as it is.
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
	public class SMClanApplyInvite : SMBase {
		public new const string CommandName = "clan_invite_apply";

		public readonly Dictionary<string, object> args;

		public SMClanApplyInvite(string clan_id): base(CommandName) {
			args = new Dictionary<string, object>();
			args.Add("clan_id", clan_id);
		}
	}
}
