/*
 * Holds one shared string constant for animation code to use instead of a literal.
 */
namespace GameGUI.Animations
{
	public static class Parameters
	{
		public const string Upgradable = "upgradable";
	}
}
