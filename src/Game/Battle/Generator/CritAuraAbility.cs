/*
 * Before the battle starts, gives every hero on the owner's side, the owner included, a positive
 * crit aura buff that does not expire by itself.
 */
namespace Game.Battle.Generator
{
    using System.Collections.Generic;
    using Data.GameObjects;

    [Ability("crit_aura")]
    public class CritAuraAbility : HeroAbility
    {
        public CritAuraAbility(ILog log, RandomWithChance rand) : base(log, rand) { }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Multiple; }
        protected override AbilitySide abilitySide() { return AbilitySide.Allies; }
        protected override string[] buffNames() { return new string[] { "crit_aura" }; }

        protected override void onBeforeBattle()
        {
            // The filter checks side only, not IsLive. Each hero gets its own buff object carrying
            // crit_chance_mod, with RemoveOnBufferDeath set.
            List<GOHero> heroes = _heroes.FindAll((hero) => { return hero.Side == _hero.Side; });
            for (int idx = 0; idx < heroes.Count; idx++)
            {
                GOHeroBuff buff = createDefaultBuff(BuffType.Positive, true);
                buff.CritChanceMod = _abilityData.crit_chance_mod;
                buff.RemoveOnBufferDeath = true;
                buff.IsInfinite = true;
                addBuff(heroes[idx], null, buff);
            }
        }
    }
}
