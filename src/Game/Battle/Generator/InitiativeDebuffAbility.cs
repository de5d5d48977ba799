/*
 * Before battle, gives every hero on the opposing side its own lasting negative buff carrying
 * initiative_mod, the same field the ally initiative buff uses.
 */
namespace Game.Battle.Generator
{
    using System.Collections.Generic;
    using Data.GameObjects;

    [Ability("initiative_debuff")]
    public class InitiativeDebuffAbility : HeroAbility
    {
        public InitiativeDebuffAbility(ILog log, RandomWithChance rand) : base(log, rand) { }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Multiple; }
        protected override AbilitySide abilitySide() { return AbilitySide.Allies; }
        protected override string[] buffNames() { return new string[] { "initiative_debuff" }; }

        protected override void onBeforeBattle()
        {
            // Enemies are chosen by side only, without an IsLive check.
            List<GOHero> heroes = _heroes.FindAll((hero) => { return hero.Side != _hero.Side; });
            for (int idx = 0; idx < heroes.Count; idx++)
            {
                GOHeroBuff buff = createDefaultBuff(BuffType.Negative, true);
                // The value is copied exactly as configured, so any sign it has comes from the
                // data.
                buff.InitiativeMod = _abilityData.initiative_mod;
                buff.IsInfinite = true;
                addBuff(heroes[idx], null, buff);
            }
        }
    }
}
