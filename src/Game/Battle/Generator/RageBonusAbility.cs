/*
 * Before battle, puts one passive lasting buff on the owner that carries add_rage_coef as its
 * AdditionalRageCoef.
 */
namespace Game.Battle.Generator
{
    using System;
    using Data.Battle;
    using Data.GameObjects;

    [Ability("rage_bonus")]
    public class RageBonusAbility : HeroAbility
    {
        public RageBonusAbility(ILog log, RandomWithChance rand) : base(log, rand)
        {
        }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Single; }
        protected override AbilitySide abilitySide() { return AbilitySide.Allies; }
        protected override string[] buffNames() { return new string[] { "rage_bonus" }; }

        protected override void onBeforeBattle()
        {
            // Only the owner receives this buff. The ability changes nothing during turns.
            GOHeroBuff buff = createDefaultBuff(BuffType.Passive, false);
            buff.AdditionalRageCoef = _abilityData.add_rage_coef;
            buff.IsInfinite = true;
            addBuff(_hero, null, buff);
        }
    }
}
