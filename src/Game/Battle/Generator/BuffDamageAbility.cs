/*
 * Defines the buff_damage ability. It targets several allies and gives each a positive buff whose
 * DamageCoef is damage_coef from the ability data. onCastSelf reuses onTurn, so a self-cast
 * applies the same buff to the caster.
 */
using Core.Extensions;
using Data.Battle;
using Data.GameObjects;

namespace Game.Battle.Generator
{
    [Ability("buff_damage")]
    public class BuffDamageAbility : HeroAbility
    {
        public BuffDamageAbility(ILog log, RandomWithChance rand) : base(log, rand)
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

        protected override string[] buffNames()
        {
            return new[] { "buff_damage" };
        }

        /// <summary>
        /// Only DamageCoef is changed from the default buff before addBuff records it on the
        /// target's battle step.
        /// </summary>
        protected override void onTurn(GOHero enemy, BattleStepHero defender)
        {
            var buff = createDefaultBuff(BuffType.Positive);
            buff.DamageCoef = _abilityData.damage_coef;
            addBuff(enemy, defender, buff);

        }

        protected override void onCastSelf(GOHero hero, BattleStepHero attacker)
        {
            onTurn(hero, attacker);
        }
    }
}
