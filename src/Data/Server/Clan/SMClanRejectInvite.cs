/*
 * Builds clan_invite_reject with the clan id under clan_id in a one-entry args dictionary, the
 * same key that clan_invite_apply uses.
 */
using System.Collections.Generic;

namespace Data.Server.Clan
{
	public class SMClanRejectInvite: SMBase
	{
		public new const string CommandName = "clan_invite_reject";

		public readonly Dictionary<string, object> args;

		public SMClanRejectInvite(string clan_id): base(CommandName)
		{
			args = new Dictionary<string, object>();
			args.Add("clan_id", clan_id);
		}
	}
}
