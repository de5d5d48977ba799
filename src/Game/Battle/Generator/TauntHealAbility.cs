/*
 * Ability "taunt_heal", a TauntAbility subclass whose cast heals the caster's step entry by
 * BaseDamage × (1 + DamageBonusAllFractions) × heal_coef.
 */
namespace Game.Battle.Generator
{
    using Data.Battle;
    using Data.GameObjects;

    [AbilityAttribute("taunt_heal")]
    public class TauntHealAbility : TauntAbility
    {
        public TauntHealAbility(ILog log, RandomWithChance rand)
            : base(log, rand)
        {
        }

        protected override void onCastSelf(GOHero hero, BattleStepHero attacker)
        {
            float healValue = _hero.BaseDamage;
            healValue += _hero.BaseDamage * _hero.HeroBuffs.DamageBonusAllFractions;
            healValue *= _abilityData.heal_coef;

            // For example, a base of 100, a bonus of 0.2 and a heal_coef of 0.5 add 60 to the heal
            // already on the step.
            attacker.Heal += healValue;
        }
    }
}
