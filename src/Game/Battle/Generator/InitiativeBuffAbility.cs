/*
 * Before battle, gives every hero on the owner's side, the owner included, its own lasting
 * positive buff carrying initiative_mod.
 */
namespace Game.Battle.Generator
{
    using System.Collections.Generic;
    using Data.GameObjects;

    [Ability("initiative_buff")]
    public class InitiativeBuffAbility : HeroAbility
    {
        public InitiativeBuffAbility(ILog log, RandomWithChance rand) : base(log, rand) { }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Multiple; }
        protected override AbilitySide abilitySide() { return AbilitySide.Allies; }
        protected override string[] buffNames() { return new string[] { "initiative_buff" }; }

        protected override void onBeforeBattle()
        {
            // The filter checks side only, not IsLive. Unlike the block and crit auras,
            // RemoveOnBufferDeath is not set here, so the buffs are not tied to the owner's death.
            List<GOHero> heroes = _heroes.FindAll((hero) => { return hero.Side == _hero.Side; });
            for (int idx = 0; idx < heroes.Count; idx++)
            {
                GOHeroBuff buff = createDefaultBuff(BuffType.Positive, true);
                buff.InitiativeMod = _abilityData.initiative_mod;
                buff.IsInfinite = true;
                addBuff(heroes[idx], null, buff);
            }
        }
    }
}
