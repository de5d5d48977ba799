/*
 * Defines the buff_dodge ability. Several allies each get a positive buff whose BlockChance comes
 * from block_chance in the ability data. A self-cast runs the same onTurn code on the caster.
 */
using Core.Extensions;
using Data.Battle;
using Data.GameObjects;

namespace Game.Battle.Generator
{
    [Ability("buff_dodge")]
    public class BuffDodgeAbility : HeroAbility
    {
        public BuffDodgeAbility(ILog log, RandomWithChance rand) : base(log, rand)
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
            return new[] { "buff_dodge" };
        }

        /// <summary>
        /// The field set is BlockChance, taken from block_chance; the rest of the buff keeps the
        /// values from createDefaultBuff.
        /// </summary>
        protected override void onTurn(GOHero enemy, BattleStepHero defender)
        {
			var buff = createDefaultBuff(BuffType.Positive);
            buff.BlockChance = _abilityData.block_chance;
            addBuff(enemy, defender, buff);
        }

        protected override void onCastSelf(GOHero hero, BattleStepHero attacker)
        {
            onTurn(hero, attacker);
        }
    }
}
