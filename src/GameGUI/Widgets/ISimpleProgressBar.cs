/*
 * Declares a progress bar with two float values, both readable and settable.
 */
namespace GameGUI.Widgets
{
	public interface ISimpleProgressBar
	{
		float firstValue { get; set; }
		float secondValue { get; set; }
	}
}
