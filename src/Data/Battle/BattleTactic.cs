/*
 * Holds a tactic's coefficients as float lists, one list per effect, such as damage, crit,
 * vampire, rage and self-damage.
 */
using System.Collections.Generic;

namespace Data.Battle
{
    public class BattleTactic
    {
        public List<float> DamageCoef;
        public List<float> CritChanceCoef;
        public List<float> CritChanceMod;
        public List<float> CritDamageCoef;
        public List<float> VampireCoef;
        public List<float> AdditionalRageCoef;
        public List<float> SelfDamagePercent;
    }
}
