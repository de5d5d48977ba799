/*
 * Before battle, puts one passive lasting buff on the owner that carries stamina_reduction_coef,
 * registered under the stamina_reduction name.
 */
namespace Game.Battle.Generator
{
    using System;
    using Data.GameObjects;

    [Ability("stamina_reduction")]
    public class StaminaUpAbility : HeroAbility
    {
        public StaminaUpAbility(ILog log, RandomWithChance rand) : base(log, rand) { }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Single; }
        protected override AbilitySide abilitySide() { return AbilitySide.Allies; }
        protected override string[] buffNames() { return new string[] { "stamina_reduction" }; }

        protected override void onBeforeBattle()
        {
            // Only the owner receives this buff. The ability changes nothing during turns.
            GOHeroBuff buff = createDefaultBuff(BuffType.Passive, false);
            buff.StaminaReductionCoef = _abilityData.stamina_reduction_coef;
            buff.IsInfinite = true;
            addBuff(_hero, null, buff);
        }
    }
}
