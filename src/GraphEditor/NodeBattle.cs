/*
 * A battle node holding an enemy troop, difficulty, rewards, an arena, a modifier, counters, a VIP
 * multiplier type and player display fields. The copying constructor duplicates the three lists
 * element by element through EnemyParameters, Loot and VisualNodeCounter, so a cloned node can be
 * edited without touching its source. Clone is built on that constructor.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace GraphEditor
{
    /// <summary>
    /// Node at wiche battle shuld happend.
    /// </summary>
    [NodeProduct("battle")]
    public class NodeBattle : Node
    {
        #region constants

        public const string NodeType = "battle";

        #endregion constants

        #region fields
        
        public List<EnemyParameters> troop = new List<EnemyParameters>();

        public int troop_size;

        public int battle_difficulty;

        public List<Loot> rewards = new List<Loot>();

        public BattleArena arena;

        /// <summary>
        /// Defaults to "Random"; a copy keeps the source's string.
        /// </summary>
        public string battle_modifier = "Random";

        public List<VisualNodeCounter> counters = new List<VisualNodeCounter>();

        public string vip_multiplier_type;

        public string player_avatar;
        public string player_name;
        #endregion fields

        #region constructors

        public NodeBattle()
            : base()
        {
            nodeType = NodeType;
        }

        public NodeBattle(NodeBattle nodeBattle)
            : base(nodeBattle)
        {
            // Set again after the base copy, so the copy carries "battle" whatever the source's
            // field held.
            nodeType = NodeType;

            troop_size = nodeBattle.troop_size;
            battle_difficulty = nodeBattle.battle_difficulty;
            arena = nodeBattle.arena;
            // Each of these source lists must be non-null, since ConvertAll is called on it
            // directly.
            troop = nodeBattle.troop.ConvertAll<EnemyParameters>(x => new EnemyParameters(x));
            rewards = nodeBattle.rewards.ConvertAll<Loot>(x => new Loot(x));
            counters = nodeBattle.counters.ConvertAll<VisualNodeCounter>(x => new VisualNodeCounter(x));
            vip_multiplier_type = nodeBattle.vip_multiplier_type;

            player_avatar = nodeBattle.player_avatar;
            player_name = nodeBattle.player_name;
            battle_modifier = nodeBattle.battle_modifier;
        }

        #endregion constructors

        #region overriden

        public override object Clone()
        {
            return new NodeBattle(this);
        }

        #endregion overriden
    }
}
