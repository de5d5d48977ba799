/*
 * Sorting ranks in ascending order, bounded by AlwaysBottom and AlwaysTop.
 */
namespace GameGUI.Sorting
{
	public enum SortingPriority
	{
		AlwaysBottom,
		Lowest,
		Low,
		Normal,
		High,
		Highest,
		AlwaysTop
	}
}
