/*
 * Data holders for a profile's PvP section. Pie groups four parts, each a float value plus its own
 * Info counters, and the pvp_building and tour fields beside the pie hold further totals. Every
 * nested object is created by a field initializer, so a new instance has no null members.
 */
namespace Data.GameObjects
{
    public class ProfilePvP
    {
        public class Pie
        {
            public PvPBuilding pvp_building = new PvPBuilding();
            /// <summary>
            /// Inside ProfilePvP the name Tournament binds to the nested class below, not to the
            /// Data.GameObjects.Tournament namespace, so code here must fully qualify that
            /// namespace to reach its types.
            /// </summary>
            public Tournament tour = new Tournament();
            public PvPShip pvp_ship = new PvPShip();
            public ClanWars clan_wars = new ClanWars();
        }

        public class PvPShip
        {
            public float value;
            public Info info = new Info();

            public class Info
            {
                /// <summary>
                /// One counter per tier, 1 to 4; another tier needs another field.
                /// </summary>
                public int pvp_ship_destroyed_tier_1;
                public int pvp_ship_destroyed_tier_2;
                public int pvp_ship_destroyed_tier_3;
                public int pvp_ship_destroyed_tier_4;
            }
        }

        public class PvPBuilding
        {
            public float value;
            public Info info = new Info();

            public class Info
            {
                public int taken;
                public int claimed;
            }
        }

        public class Tournament
        {
            public float value;
            public Info info = new Info();

            public class Info
            {
                /// <summary>
                /// One counter per finishing place, 1 to 5.
                /// </summary>
                public int tour_finish_place_1;
                public int tour_finish_place_2;
                public int tour_finish_place_3;
                public int tour_finish_place_4;
                public int tour_finish_place_5;
            }
        }

        public class ClanWars
        {
            public float value;
            public Info info = new Info();

            public class Info
            {
                public int clan_war_attacks;
                public int clan_war_attack_wins;
                public int clan_war_defends;
                public int clan_war_defend_wins;
            }
        }

        public class PvPBuildingValues
        {
            public int total_owned_time;
            /// <summary>
            /// Reuses TotalValue's total and value pair.
            /// </summary>
            public TotalValue holding = new TotalValue();
        }

        public class TournamentsValues
        {
            public int successful_attacks;
            public int successful_defends;
        }

        public Pie pie = new Pie();
        public PvPBuildingValues pvp_building = new PvPBuildingValues();
        public TournamentsValues tour = new TournamentsValues();
    }
}
