using System;
using System.Collections.Generic;
using Data.GameObjects;
using Game.Mission;
using Server;

namespace Game.Quest
{
    /// <summary>
    /// The weekly event: each day of the week, Monday first, has a faction, whose day mission is a
    /// weekly-day mission with the faction's name in its id. Days follow the order of those ids.
    /// </summary>
    public static class WeeklyQuestHelper
    {
        private const string WeeklyDayPrefix = "weekly_day";

        public static bool isWeeklyDay(string missionId)
        {
            return missionId != null && missionId.StartsWith(WeeklyDayPrefix);
        }

        /// <summary>
        /// The factions of the weekly-day missions of the missions dictionary, by day.
        /// </summary>
        public static List<GOHeroFaction> getOrderedWeeklyFactions()
        {
            var ids = TheGame.ioc.getClass<ISimpleLibrary<GOMissionTemplate>>().keys.FindAll(isWeeklyDay);
            ids.Sort(string.CompareOrdinal);
            var factions = new List<GOHeroFaction>();
            foreach (var id in ids)
            {
                foreach (GOHeroFaction faction in Enum.GetValues(typeof(GOHeroFaction)))
                {
                    if (id.Contains(faction.ToString()))
                    {
                        factions.Add(faction);
                        break;
                    }
                }
            }
            return factions;
        }

        public static GOHeroFaction? getCurrentWeeklyFaction()
        {
            bool started;
            return getCurrentWeeklyFaction(getOrderedWeeklyFactions(), out started);
        }

        /// <summary>
        /// Today's faction (by server time), null on a day with none; started tells whether the
        /// player has today's mission running.
        /// </summary>
        public static GOHeroFaction? getCurrentWeeklyFaction(List<GOHeroFaction> factions, out bool started)
        {
            started = false;
            int day = ((int)TheGame.ioc.getClass<IServerTime>().now.DayOfWeek + 6) % 7;
            if (day >= factions.Count)
            {
                return null;
            }
            var faction = factions[day];
            var mission = TheGame.ioc.getClass<IMissionHelper>().getMission(id => isWeeklyDay(id) && id.Contains(faction.ToString()));
            started = mission != null && mission.mission != null;
            return faction;
        }
    }
}
