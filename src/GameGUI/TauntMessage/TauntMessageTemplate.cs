namespace GameGUI.TauntMessage
{
	/// <summary>
	/// A message a player may set for a category, from the dictionaries; its text is a
	/// localization key.
	/// </summary>
	public class TauntMessageTemplate
	{
		public string id;
		public Category category;
		public string text;
	}
}
