/*
 * Ability "additional_damage" for a single ally: before battle it gives its own hero a passive
 * buff that shows in the interface and adds the flat damage_add amount. The buff is marked
 * infinite, so its round count does not end it.
 */
namespace Game.Battle.Generator
{
    using Data.GameObjects;

    [AbilityAttribute("additional_damage")]
    public class AdditionalDamageAbility : HeroAbility
    {
        public AdditionalDamageAbility(ILog log, RandomWithChance rand) 
            : base(log, rand)
        {
        }

        protected override AbilityEnemiesCount abilityEnemiesCount()
        {
            return AbilityEnemiesCount.Single;
        }

        protected override AbilitySide abilitySide()
        {
            return AbilitySide.Allies;
        }

        protected override string[] buffNames()
        {
            return new string[]
            {
                "additional_damage"
            };
        }

        protected override void onBeforeBattle()
        {
            GOHeroBuff newBuff = createDefaultBuff(Data.GameObjects.BuffType.Passive, true);
            newBuff.AdditionalDamage = _abilityData.damage_add;
            newBuff.IsInfinite = true;
            // The step hero is null because no battle step exists before the battle, so only the
            // hero's buff list changes.
            addBuff(_hero, null, newBuff);
        }
    }
}
