/*
 * Ability "bonus_damage": before battle it gives its own hero a passive, visible
 * damage-coefficient buff limited to target_faction; it is not marked infinite, so duration sets
 * its rounds.
 */
namespace Game.Battle.Generator
{
    using Data.Battle;
    using Data.GameObjects;

    [AbilityAttribute("bonus_damage")]
    public class BonusDamageAbility : HeroAbility
    {
        public BonusDamageAbility(ILog log, RandomWithChance rand) 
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
                "bonus_damage"
            };
        }

        protected override void onBeforeBattle()
        {
            GOHeroBuff newBuff = createDefaultBuff(Data.GameObjects.BuffType.Passive, true);
            newBuff.DamageCoef = _abilityData.damage_coef;
            // An undefined faction leaves the bonus unrestricted.
            newBuff.TargetFaction = _abilityData.target_faction;
            addBuff(_hero, null, newBuff);
        }
    }
}
