/*
 * Clan image parts: background and its colour, emblem and its colour.
 */
namespace GameGUI.Windows.Clan
{
	public enum ImageType
	{
		Background,
		BackColor,
		Emblem,
		EmblemColor
	}
}
