/*
 * Categories used to pick settable taunt messages: defenders and pvp_site.
 */
namespace GameGUI.TauntMessage
{
	public enum Category
	{
		defenders,
		pvp_site
	}
}
