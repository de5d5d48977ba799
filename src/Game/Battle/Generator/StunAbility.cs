/*
 * Defines the stun ability as a strong attack plus a stun. The damage is set first, then a
 * negative, infinite buff with Stun set is added to the same target.
 */
using Core.Extensions;
using Data.Battle;
using Data.GameObjects;

namespace Game.Battle.Generator
{
    [Ability("stun")]
    public class StunAbility : StrongAttackAbility
    {
        public StunAbility(ILog log, RandomWithChance rand) : base(log, rand)
        {
        }

        protected override string[] buffNames()
        {
            return new[] { "stun" };
        }

        /// <summary>
        /// base.onTurn runs first, so the damage is on the step before the stun buff is attached.
        /// </summary>
        protected override void onTurn(GOHero enemy, BattleStepHero defender)
        {
            base.onTurn(enemy, defender);
            var buff = createDefaultBuff(BuffType.Negative);
            buff.Stun = true;
            buff.IsInfinite = true;
            addBuff(enemy, defender, buff);
        }
    }
}
