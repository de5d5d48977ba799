/*
 * Stash states, valued 0 to 2: normal, filled and empty.
 */
namespace GameGUI.Windows.Clan
{
	public enum StashState
	{
		normal,
		filled,
		empty
	}
}
