/*
 * Before battle, puts one positive buff on the owner that carries armor_coef, is active from the
 * start and is bounded to a single round.
 */
namespace Game.Battle.Generator
{
    using System;
    using Data.Battle;
    using Data.GameObjects;

    [Ability("first_attack_armor")]
    public class FirstAttackArmorAbility : HeroAbility
    {
        public FirstAttackArmorAbility(ILog log, RandomWithChance rand) : base(log, rand) { }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Single; }
        protected override AbilitySide abilitySide() { return AbilitySide.Allies; }
        protected override string[] buffNames() { return new string[] { "first_attack_armor" }; }

        protected override void onBeforeBattle()
        {
            GOHeroBuff buff = createDefaultBuff(BuffType.Positive, true);
            // IsInfinite is not set on this buff, so the one-round count is its only bound.
            buff.Rounds = 1;
            buff.ArmorCoef = _abilityData.armor_coef;
            buff.IsActive = true;
            addBuff(_hero, null, buff);
        }
    }
}
