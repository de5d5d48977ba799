/*
 * Defines the debuff_damage ability. It targets several enemies and gives each a negative buff
 * whose DamageCoef is damage_coef from the ability data. No onCastSelf override is provided.
 */
using Core.Extensions;
using Data.Battle;
using Data.GameObjects;

namespace Game.Battle.Generator
{
    [Ability("debuff_damage")]
    public class DebuffDamageAbility : HeroAbility
    {
        public DebuffDamageAbility(ILog log, RandomWithChance rand)
            : base(log, rand)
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

        protected override string[] buffNames()
        {
            return new[] { "debuff_damage" };
        }

        /// <summary>
        /// Mirrors the damage buff, except that the buff is created as Negative.
        /// </summary>
        protected override void onTurn(GOHero enemy, BattleStepHero defender)
        {
            var buff = createDefaultBuff(BuffType.Negative);
            buff.DamageCoef = _abilityData.damage_coef;
            addBuff(enemy, defender, buff);
        }
    }
}
