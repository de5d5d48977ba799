/*
 * Data shapes for clan event templates: troop stages, client display texts, and reward ranges that
 * are either template-wide or given per league tier.
 */
using System.Collections.Generic;

namespace Game.Clan.Event
{
    public class ClanEventHero
    {
        public string id;
        public int l;
        public int enhancement;
    }

    public class ClanEventTroop
    {
        public List<ClanEventHero> troops;
        public int progress_points;
    }

    public class ClanEventTemplateClient
    {
        public string arena;

        public string location;

        public string title;

        public string description;

        public string goal_title;
    }

    public class LeagueClanEventTemplate
    {
        public List<List<object>> ranges;
    }

    public class ClanEventTemplate
    {
        public string ident;

        public int duration;

        public string region;

        public ClanEventType type;

        public List<ClanEventTroop> stages;

        public ClanEventTemplateClient client;

        public Dictionary<string, LeagueClanEventTemplate> league_tiers;

        public List<List<object>> ranges;

        /// <summary>
        /// Returns the template-wide ranges when they are present. Otherwise it indexes
        /// league_tiers by league, which throws for an unknown key or a null map.
        /// </summary>
        public List<List<object>> getCurrentRanges (string currentLeague)
        {
            return ranges != null ? ranges : league_tiers [currentLeague].ranges;
        }
    }
}
