/*
 * Settings shared by the clan create and edit messages.
 */
namespace Data.Server.Clan
{
	public class ClanCreateParams
	{
	    public string name;
		public string type;
		public string avatar;
		public string region;
		public int min_rating;
		public int min_power;

		public ClanCreateParams(string name, ClanType type, string avatar, string region, string minRating, string minPower)
		{
			this.name = name;
			// Sent as the enum member's name, not its number.
			this.type = type.ToString ();
			this.avatar = avatar;
			this.region = region;
			// Null or empty text becomes 0; any other text goes through int.Parse, which throws
			// FormatException for "abc" and OverflowException outside the int range.
			min_rating = string.IsNullOrEmpty (minRating) ? 0 : int.Parse (minRating);
			min_power = string.IsNullOrEmpty (minPower) ? 0 : int.Parse (minPower);
		}
	}
}
