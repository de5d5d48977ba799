/*
 * Builds pack_buy and sends the pack id as a top-level field.
 */
namespace Data.Server.Game
{
	public class SMPackBuy : SMBase
	{
		public new const string CommandName = "pack_buy";

		public string id;

		public SMPackBuy(string id): base(CommandName)
		{
			this.id = id;
		}
	}
}
