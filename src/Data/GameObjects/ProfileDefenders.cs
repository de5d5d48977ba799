/*
 * Data holders for a profile's defence section. A Pie of three PieItems (tour, ship, clan_wars)
 * shares one shape: a float value plus battle and victory counts. Beside it sit overall battle
 * totals and the defending team with a weight. Field initializers create every nested object and
 * the team list, so a new instance is fully populated but empty.
 */
using System.Collections.Generic;

namespace Data.GameObjects
{
    public class ProfileDefenders
    {
        public class Pie
        {
            public PieItem tour = new PieItem();
            public PieItem ship = new PieItem();
            public PieItem clan_wars = new PieItem();
        }

        public class PieItem
        {
            public float value;
            public Info info = new Info();

            public class Info
            {
                public int battles;
                public int victory;
            }
        }

        public class Battles
        {
            public int all;
            public int victory;
        }

        public class Defenders
        {
            public float weight;
            public List<GOMissionHero> team = new List<GOMissionHero>();
        }

        public Pie pie = new Pie();
        public Battles battles = new Battles();
        public Defenders defenders = new Defenders();
    }
}
