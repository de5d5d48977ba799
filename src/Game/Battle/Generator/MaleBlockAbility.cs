/*
 * Before battle, gives the owner a passive lasting buff that carries block_chance as
 * MaleBlockChance. The buff is added only when the opposing side has at least one hero with IsMale
 * set.
 */
namespace Game.Battle.Generator
{
    using System;
    using System.Collections.Generic;
    using Data.GameObjects;

    [Ability("male_block")]
    public class MaleBlockAbility : HeroAbility
    {
        public MaleBlockAbility(ILog log, RandomWithChance rand) : base(log, rand) { }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Single; }
        protected override AbilitySide abilitySide() { return AbilitySide.Allies; }
        protected override string[] buffNames() { return new string[] { "block" }; }

        protected override void onBeforeBattle()
        {
            // Enemies are matched by side and IsMale only, not IsLive. If none are found, no buff
            // is added.
            List<GOHero> heroes = _heroes.FindAll((hero) => { return hero.Side != _hero.Side && hero.IsMale; });
            if (heroes.Count == 0) { return; }

            GOHeroBuff buff = createDefaultBuff(BuffType.Passive, false);
            buff.MaleBlockChance = _abilityData.block_chance;
            buff.IsInfinite = true;
            addBuff(_hero, null, buff);
        }
    }
}
