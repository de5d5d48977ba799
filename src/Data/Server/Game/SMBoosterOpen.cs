/*
 * Builds booster_open with the booster id as a top-level field.
 */
namespace Data.Server.Game
{
	public class SMBoosterOpen : SMBase
	{
		public new const string CommandName = "booster_open";
			
		public string id;

		public SMBoosterOpen(string id): base(CommandName)
		{
			this.id = id;
		}
	}
}
