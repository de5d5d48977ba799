/*
 * Hero collection tabs: Collected and Locked, valued 0 and 1.
 */
namespace GameGUI.Windows.HeroCollection
{
	public enum Tabs
	{
		Collected,
		Locked
	}
}
