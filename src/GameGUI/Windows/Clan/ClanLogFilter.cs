/*
 * Clan log filter names in lowercase: clan_stash_log, clan_event_log and clan_member.
 */
namespace GameGUI.Windows.Clan
{
	public enum ClanLogFilter
	{
		clan_stash_log,
		clan_event_log,
		clan_member
	}
}
