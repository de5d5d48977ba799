/*
 * Defines the heal ability for several allies. The amount is the caster's base damage, raised by
 * its all-fraction damage bonus and scaled by heal_coef, then added to the target's Heal. Example:
 * base 100, bonus 0.2 and heal_coef 0.5 give (100 + 20) * 0.5 = 60.
 */
using Core.Extensions;
using Data.Battle;
using Data.GameObjects;

namespace Game.Battle.Generator
{
    [Ability("heal")]
    public class HealAbility : HeroAbility
    {
        public HealAbility(ILog log, RandomWithChance rand) : base(log, rand)
        {
        }

        protected override AbilityEnemiesCount abilityEnemiesCount()
        {
            return AbilityEnemiesCount.Multiple;
        }

        protected override AbilitySide abilitySide()
        {
            return AbilitySide.Allies;
        }

        /// <summary>
        /// The stats come from _hero, the caster, not from the target. Because of +=, several heals
        /// in one step add up.
        /// </summary>
        protected override void onTurn(GOHero enemy, BattleStepHero defender)
        {
            var amount = _hero.BaseDamage;
            amount += _hero.BaseDamage * _hero.HeroBuffs.DamageBonusAllFractions;

            amount *= _abilityData.heal_coef;
            defender.Heal += amount;
        }

        protected override void onCastSelf(GOHero hero, BattleStepHero attacker)
        {
            onTurn(hero, attacker);
        }
    }
}
