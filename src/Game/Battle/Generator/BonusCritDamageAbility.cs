/*
 * Ability "bonus_crit_damage": before battle it gives its own hero a passive buff, hidden from the
 * interface, with the crit damage value; its round count comes from duration.
 */
namespace Game.Battle.Generator
{
    using Data.Battle;
    using Data.GameObjects;

    [AbilityAttribute("bonus_crit_damage")]
    public class BonusCritDamageAbility : HeroAbility
    {
        public BonusCritDamageAbility(ILog log, RandomWithChance rand) 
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
                "bonus_crit_damage"
            };
        }

        protected override void onBeforeBattle()
        {
            GOHeroBuff newBuff = createDefaultBuff(Data.GameObjects.BuffType.Passive, false);
            // The attack ability uses HeroBuffs.CritDamage in place of BaseCritDamage whenever it
            // has a value.
            newBuff.CritDamage = _abilityData.crit_damage;
            addBuff(_hero, null, newBuff);
        }
    }
}
