/*
 * Before the battle starts, gives every hero on the owner's side, the owner included, its own
 * lasting positive buff carrying block_chance.
 */
namespace Game.Battle.Generator
{
    using System.Collections.Generic;
    using Data.GameObjects;

    [Ability("block_aura")]
    public class DodgeAuraAbility : HeroAbility
    {
        public DodgeAuraAbility(ILog log, RandomWithChance rand) : base(log, rand) { }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Multiple; }
        protected override AbilitySide abilitySide() { return AbilitySide.Allies; }
        protected override string[] buffNames() { return new string[] { "block" }; }

        protected override void onBeforeBattle()
        {
            // The filter checks side only, not IsLive, and each buff has RemoveOnBufferDeath set.
            List<GOHero> heroes = _heroes.FindAll((hero) => { return hero.Side == _hero.Side; });
            for (int idx = 0; idx < heroes.Count; idx++)
            {
                GOHeroBuff buff = createDefaultBuff(BuffType.Positive, true);
                buff.BlockChance = _abilityData.block_chance;
                buff.RemoveOnBufferDeath = true;
                buff.IsInfinite = true;
                addBuff(heroes[idx], null, buff);
            }
        }
    }
}
