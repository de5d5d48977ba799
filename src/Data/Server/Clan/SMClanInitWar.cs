/*
 * Builds clan_init_war with a typed args object of two integers, clan_id and time, both copied
 * straight from the constructor without checks.
 */
namespace Data.Server.Clan
{
    public class SMClanInitWar : SMBase
    {
        public new const string CommandName = "clan_init_war";

        public ClanInitWarArgs args;

        public class ClanInitWarArgs
        {
            public int clan_id;
            public int time;
        }

        public SMClanInitWar(int clan_id, int time): base(CommandName)
        {
            args = new ClanInitWarArgs
            {
                clan_id = clan_id,
                time = time
            };
        }
    }
}
