/*
 * One enemy slot in a battle node's troop: a name, a level starting at 1, and enhance settings.
 * NodeBattle's copying constructor copies troops through the copying constructor here, so any
 * field added to this class must also be copied there.
 */
using UnityEngine;

namespace GraphEditor
{
    public class EnemyParameters
    {
        public string name;
        public int level = 1;
        public bool enhance;
        public int enhance_int;

        public EnemyParameters()
        {
        }

        /// <summary>
        /// Copies name, level, enhance and enhance_int.
        /// </summary>
        public EnemyParameters(EnemyParameters enemyParameters)
        {
            name = enemyParameters.name;
            level = enemyParameters.level;
            enhance = enemyParameters.enhance;
            enhance_int = enemyParameters.enhance_int;
        }
    }
}
