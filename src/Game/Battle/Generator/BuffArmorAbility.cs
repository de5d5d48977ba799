/*
 * Defines the buff_armor ability. It targets several allies and gives each a positive buff whose
 * ArmorCoef comes from armor_coef in the ability data. A self-cast goes through the same onTurn
 * path, so the caster gets an identical buff.
 */
using Core.Extensions;
using Data.Battle;
using Data.GameObjects;

namespace Game.Battle.Generator
{
    [Ability("buff_armor")]
    public class BuffArmorAbility : HeroAbility
    {
		public BuffArmorAbility(ILog log, RandomWithChance rand) : base(log, rand)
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
            return new[] { "buff_armor" };
        }

        /// <summary>
        /// The buff comes from createDefaultBuff, and only its armor coefficient is set before
        /// addBuff attaches it to the target and its battle step.
        /// </summary>
        protected override void onTurn(GOHero enemy, BattleStepHero defender)
        {
			var buff = createDefaultBuff(BuffType.Positive);
            buff.ArmorCoef = _abilityData.armor_coef;
            addBuff(enemy, defender,buff);
        }

        protected override void onCastSelf(GOHero hero, BattleStepHero attacker)
        {
            onTurn(hero, attacker);
        }
    }
}
