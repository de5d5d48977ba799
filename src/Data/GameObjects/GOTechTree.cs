/*
 * Plain data for a ship's tech tree: a map of buffs, each with a current level, a maximum level
 * and a status, plus two GOBuffInWork entries that pair a name with an activation time.
 */
using System.Collections.Generic;

namespace Data.GameObjects
{
    public class GOTechTree
    {
        public string ship_name;
        public string ident;
        public Dictionary<string, GOTechTreeBuff> buffs;
        public GOBuffInWork unlocking_buff;
        public GOBuffInWork updating_buff;
    }

    public class GOTechTreeBuff
    {
        public int current_lvl;
        public int max_level;
        public TechTreeBuffStatus status;
    }

    public class GOBuffInWork
    {
        public int activate_time;
        public string name;
    }
}
