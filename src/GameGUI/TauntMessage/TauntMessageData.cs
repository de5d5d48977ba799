namespace GameGUI.TauntMessage
{
	/// <summary>
	/// A message to show over a source: the message template and the player who set it.
	/// </summary>
	public class TauntMessageData
	{
		public string messageId;
		public string text;
		public string userName;
	}
}
