/*
 * Wraps a BattleTactic with a name and a level. The parameterless form starts at level 1 with a
 * new tactic whose lists are all null.
 */
using Game.Auxiliary;

namespace Data.Battle
{
    public class BattleTacticExtension
    {
        public string TacticName;
        public int Level = 1;
        public BattleTactic Tactic = new BattleTactic();

        public BattleTacticExtension()
        {
        }

        public BattleTacticExtension(string tacticName, BattleTactic tactic, int level)
        {
            TacticName = tacticName;
            Level = level;
            Tactic = tactic;
        }


    }
}
