/*
 * Gear states, None through Equipped, as returned by IGearModel.gearStatus.
 */
namespace GameGUI.Windows.Gear
{
	public enum GearStatus
	{
		None,
		CraftableNow,
		CraftableNowNoCurrency,
		Obtained,
		Equipped
	}
}
