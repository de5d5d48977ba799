/*
 * Nested data holders for a profile's clan section. Pie has three parts, event, boss and war, and
 * each part pairs a float value with integer counters, most of them in total and current pairs.
 * Every nested object is created by its field initializer, so a new ProfileClan has no null
 * branches to check.
 */
namespace Data.GameObjects
{
    public class ProfileClan
    {
        public class Pie
        {
            public EventData @event = new EventData();
            public BossData boss = new BossData();
            public WarData war = new WarData();
        }

        public class EventData
        {
            public float value;
            public EventInfo info = new EventInfo();

            public class EventInfo
            {
                public int complete;
                public int complete_current;
            }
        }

        public class BossData
        {
            public float value;
            public BossInfo info = new BossInfo();

            public class BossInfo
            {
                public int complete;
                public int complete_current;
                /// <summary>
                /// Battle counters exist only in the boss part.
                /// </summary>
                public int battle;
                public int battle_current;
            }
        }

        public class WarData
        {
            public float value;
            public WarInfo info = new WarInfo();

            public class WarInfo
            {
                public int wins;
                public int wins_current;
                public int sinks;
                public int sinks_current;
            }
        }

        public Pie pie = new Pie();
    }
}
