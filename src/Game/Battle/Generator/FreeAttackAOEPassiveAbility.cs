/*
 * Before battle, switches the owner's free attack to its area version by renaming a
 * FreeAttack-type ability to aoe_free_attack. A hero without such an ability is left unchanged.
 */
namespace Game.Battle.Generator
{
    using System;
    using Data.Battle;
    using Data.GameObjects;

    [Ability("free_attack_aoe")]
    public class FreeAttackAOEPassiveAbility : HeroAbility
    {
        public FreeAttackAOEPassiveAbility(ILog log, RandomWithChance rand) : base(log, rand) { }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Single; }
        protected override AbilitySide abilitySide() { return AbilitySide.Allies; }

        protected override void onBeforeBattle()
        {
            // FindIndex returns the first match or -1, so at most one ability is renamed.
            int idx = _hero.HeroAbilities.FindIndex((ability) => { return ability.AbilityType == AbilityType.FreeAttack; });
            if (idx >= 0)
            {
                _hero.HeroAbilities[idx].AbilityName = "aoe_free_attack";
            }
        }
    }
}
