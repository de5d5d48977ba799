/*
 * Defines the taunt ability. Several enemies each get a negative buff that names the caster as
 * Provoker and is marked RemoveOnBufferDeath.
 */
using Core.Extensions;
using Data.Battle;
using Data.GameObjects;

namespace Game.Battle.Generator
{
    [Ability("taunt")]
    public class TauntAbility : HeroAbility
    {
        public TauntAbility(ILog log, RandomWithChance rand) : base(log, rand)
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
            return new[] { "taunt" };
        }

        /// <summary>
        /// Provoker holds _hero, the caster, and RemoveOnBufferDeath is set to true on the same
        /// buff before addBuff attaches it.
        /// </summary>
        protected override void onTurn(GOHero enemy, BattleStepHero defender)
        {
            var buff = createDefaultBuff(BuffType.Negative);
            buff.Provoker = _hero;
            buff.RemoveOnBufferDeath = true;
            addBuff(enemy, defender,buff);
        }
    }
}
