/*
 * Holds NoSlot, -1, a slot number meaning no slot.
 */
namespace GameGUI.Windows.Gear
{
	public static class GearConstant
	{
		public const int NoSlot = -1;
	}
}
