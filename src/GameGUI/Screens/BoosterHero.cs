namespace GameGUI.Screens
{
	/// <summary>
	/// A hero a booster gives: how many cards it adds and how many the player had before.
	/// </summary>
	public class BoosterHero
	{
		public string id;
		public int added;
		public int previousCount;
	}
}
