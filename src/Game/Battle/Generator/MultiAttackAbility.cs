/*
 * Defines the multi_attack ability. For each of several enemy targets it builds a Damage from the
 * caster to that target, applies the multi_attack modifier with damage_coef, and stores the result
 * as the target's step damage.
 */
using Core.Extensions;
using Data.Battle;
using Data.GameObjects;

namespace Game.Battle.Generator
{
    [Ability("multi_attack")]
    public class MultiAttackAbility : HeroAbility
    {
        public MultiAttackAbility(ILog log, RandomWithChance rand) : base(log, rand)
        {
        }

        protected override AbilityEnemiesCount abilityEnemiesCount()
        {
            return AbilityEnemiesCount.Multiple;
        }

        protected override AbilitySide abilitySide()
        {
            return AbilitySide.Enemies;
        }

        /// <summary>
        /// Assigning Damage replaces any value already on the step.
        /// </summary>
        protected override void onTurn(GOHero enemy, BattleStepHero defender)
        {
            var damage = new Damage(_log, _hero, enemy);
            damage.applyMod("multi_attack", _abilityData.damage_coef);
            defender.Damage = damage;
        }
    }
}
