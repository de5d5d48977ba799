/*
 * Registers the faction_damage_bonus ability. All its behaviour comes from BonusDamageAbility, and
 * only the buff name changes here.
 */
namespace Game.Battle.Generator
{
    using Data.Battle;
    using Data.GameObjects;

    [Ability("faction_damage_bonus")]
    public class FactionBonusDamageAbility : BonusDamageAbility
    {
        public FactionBonusDamageAbility(ILog log, RandomWithChance rand) : base(log, rand) { }

        protected override string[] buffNames() { return new string[] { "faction_damage_bonus" }; }
    }
}
