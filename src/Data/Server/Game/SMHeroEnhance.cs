/*
 * Builds hero_enhance with the hero id and a currency string, both sent as given.
 */
namespace Data.Server.Game
{
	public class SMHeroEnhance : SMBase {
		public new const string CommandName = "hero_enhance";

		public string id;
		public string currency;

		public SMHeroEnhance(string id, string currency): base(CommandName)
		{
			this.id = id;
			this.currency = currency;
		}
	}
}
