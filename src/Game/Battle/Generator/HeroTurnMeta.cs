using Data.GameObjects;

namespace Game.Battle.Generator
{
    /// <summary>
    /// One entry of the turn order: whose turn and with which kind of ability.
    /// </summary>
    public class HeroTurnMeta
    {
        public int heroId;
        public AbilityType abilityType = AbilityType.Attack;
        /// <summary>
        /// Such a turn stays in the order even when its hero is stunned or dead.
        /// </summary>
        public bool cannotBeInterapt;
    }
}
