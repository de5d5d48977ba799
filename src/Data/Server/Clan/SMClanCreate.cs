/*
 * Message for the clan_create command; its arguments are a ClanCreateParams object.
 */
namespace Data.Server.Clan
{
	public class SMClanCreate : SMBase
	{
		public const string CommandName = "clan_create";

        public ClanCreateParams args;

	    public SMClanCreate(ClanCreateParams args) : base(CommandName) {
            this.args = args;        
	    }
	}
}
