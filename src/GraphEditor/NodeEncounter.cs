/*
 * A random-battle node that can start a quest through its NodeQuestStartable base. It holds
 * factions, difficulty and level limits, level rewards, counters, autolevel settings with
 * per-level overrides, an autobattle price and an arena. The copying constructor first calls the
 * base one, which copies initial_quest. It then duplicates every list and both nested helper
 * types, so the clone shares none of them with its source. Clone builds on that constructor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GraphEditor
{
    /// <summary>
    /// Node, with random battle.
    /// </summary>
	[NodeProduct("encounter")]
    public class NodeEncounter : NodeQuestStartable
    {
        public class RndTeamGenerate
        {
            public float min = 1f;
            public float max = 1f;
        }

        public class AutolevelOverride
        {
            public int level = 0;
            public float weight = 0f;
        }

        public const string NodeType = "encounter";

        public bool isExtraEncounter;

        public List<string> factions = new List<string>();

        public int difficulty;

        public int max_level;

        public int troop_size;

        public List<Loot> level_rewards = new List<Loot>();

        public bool isAutolevel;

        public float coef_of_variation = 1f;

        public float coef_of_scale = 1f;

        public RndTeamGenerate rnd_team_generate = new RndTeamGenerate();

        public bool growing_difficulty;

        public int autolevelOffset = 0;

        public List<VisualNodeCounter> counters = new List<VisualNodeCounter>();

        /// <summary>
        /// May be null; the copying constructor keeps a null as null instead of throwing.
        /// </summary>
        public List<AutolevelOverride> @override = new List<AutolevelOverride>();

        public int autobattle_price;

        public bool battle_modifiers_available = true;
        public BattleArena battleArena;

        public float autolevelMultiplier = 1f;

        public NodeEncounter()
            : base()
        {
            nodeType = NodeType;
        }

        public NodeEncounter(NodeEncounter nodeEncounter)
            : base(nodeEncounter)
        {
            // Set again after the base copy, so the clone reads "encounter".
            nodeType = NodeType;

            difficulty = nodeEncounter.difficulty;

            // factions, level_rewards and counters must be non-null in the source; unlike
            // @override and rnd_team_generate, they are used without a null check.
            factions = new List<string>(nodeEncounter.factions);

            max_level = nodeEncounter.max_level;

            troop_size = nodeEncounter.troop_size;

            growing_difficulty = nodeEncounter.growing_difficulty;

            level_rewards = nodeEncounter.level_rewards.ConvertAll<Loot>(x => new Loot(x));

            counters = nodeEncounter.counters.ConvertAll<VisualNodeCounter>(x => new VisualNodeCounter(x));

            battle_modifiers_available = nodeEncounter.battle_modifiers_available;

            isExtraEncounter = nodeEncounter.isExtraEncounter;
            isAutolevel = nodeEncounter.isAutolevel;
            coef_of_variation = nodeEncounter.coef_of_variation;
            coef_of_scale = nodeEncounter.coef_of_scale;
            // A null source stays null; otherwise the clone gets a new RndTeamGenerate with the
            // same min and max.
            rnd_team_generate = nodeEncounter.rnd_team_generate == null ? null : new RndTeamGenerate { min = nodeEncounter.rnd_team_generate.min, max = nodeEncounter.rnd_team_generate.max };
            autolevelOffset = nodeEncounter.autolevelOffset;
            // Each override becomes a new object with the same level and weight.
            @override = nodeEncounter.@override?.ConvertAll<AutolevelOverride>(x => new AutolevelOverride { level = x.level, weight = x.weight });
            autobattle_price = nodeEncounter.autobattle_price;
            battleArena = nodeEncounter.battleArena;
            autolevelMultiplier = nodeEncounter.autolevelMultiplier;
        }

        public override object Clone()
        {
            return new NodeEncounter(this);
        }
    }
}
