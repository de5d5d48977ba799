namespace GameGUI.Windows.Profile
{
	/// <summary>
	/// Tabs of the profile window, in the order of its tab buttons.
	/// </summary>
	public enum Tab
	{
		General,
		PvE,
		PvP,
		Clan,
		Defenders_Ship
	}
}
