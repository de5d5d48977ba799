/*
 * Declares one read-only SortingPriority for objects that sort by priority.
 */
namespace GameGUI.Sorting
{
	public interface IPrioritizedSorting
	{
		SortingPriority sorting { get; }
	}
}
