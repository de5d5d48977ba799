/*
 * Defines the debuff_armor ability. It targets several enemies and gives each a negative buff
 * whose ArmorCoef is armor_coef from the ability data. Unlike the armor buff, it has no onCastSelf
 * override.
 */
using Core.Extensions;
using Data.Battle;
using Data.GameObjects;

namespace Game.Battle.Generator
{
    [Ability("debuff_armor")]
    public class DebuffArmorAbility : HeroAbility
    {
        public DebuffArmorAbility(ILog log, RandomWithChance rand) : base(log, rand)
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
            return new[] { "debuff_armor" };
        }

        /// <summary>
        /// Uses the same coefficient field as the armor buff; only the buff type and the target
        /// side differ.
        /// </summary>
        protected override void onTurn(GOHero enemy, BattleStepHero defender)
        {
			var buff = createDefaultBuff(BuffType.Negative);
            buff.ArmorCoef = _abilityData.armor_coef;
            addBuff(enemy, defender, buff);
        }
    }
}
