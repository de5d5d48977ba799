/*
 * Defines the strong_attack ability. It hits a single enemy with a Damage from the caster,
 * modified by strong_attack and damage_coef. StunAbility derives from it to reuse this damage
 * step.
 */
using Core.Extensions;
using Data.Battle;
using Data.GameObjects;

namespace Game.Battle.Generator
{
    [Ability("strong_attack")]
    public class StrongAttackAbility : HeroAbility
    {
        public StrongAttackAbility(ILog log, RandomWithChance rand) : base(log, rand)
        {
        }

        protected override AbilityEnemiesCount abilityEnemiesCount()
        {
            return AbilityEnemiesCount.Single;
        }

        protected override AbilitySide abilitySide()
        {
            return AbilitySide.Enemies;
        }

        /// <summary>
        /// The step's Damage is overwritten, not added to.
        /// </summary>
        protected override void onTurn(GOHero enemy, BattleStepHero defender)
        {
            var damage = new Damage(_log, _hero, enemy);
            damage.applyMod("strong_attack", _abilityData.damage_coef);
            defender.Damage = damage;
        }
    }
}
