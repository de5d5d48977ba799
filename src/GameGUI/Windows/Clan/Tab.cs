/*
 * Clan tabs valued 0 to 4, from Members to Stash.
 */
namespace GameGUI.Windows.Clan
{
	public enum Tab
	{
		Members,
		Request,
		Candidates,
		Activity,
		Stash
	}
}
