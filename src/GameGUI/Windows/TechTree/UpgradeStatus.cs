namespace GameGUI.Windows.TechTree
{
	/// <summary>
	/// State of a ship buff in the upgrade window; the lower-cased name is a localization key.
	/// </summary>
	public enum UpgradeStatus
	{
		/// <summary>Locked with its requirements met: can be unlocked.</summary>
		Lock,
		/// <summary>Locked with requirements unmet.</summary>
		RequementsFail,
		/// <summary>Unlocked: the next level can be bought.</summary>
		Upgrade,
		Progress,
		AnotherUpgrade,
		Full,
		Overload
	}
}
