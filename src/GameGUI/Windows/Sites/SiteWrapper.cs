/*
 * Plain data for one PvP site row in the sites list.
 */
namespace GameGUI.Windows.Sites
{
	public class SiteWrapper
	{
		public string id;
		public string inheritedBuildingId;

		public object data;

		public string title;
		public string description;

		public bool isActive;
		public bool userIsOwner;
	}
}
