/*
 * Ability "bonus_armor": before battle it gives its own hero an infinite positive armor buff,
 * optionally limited to one target faction.
 */
namespace Game.Battle.Generator
{
    using Data.GameObjects;

    [AbilityAttribute("bonus_armor")]
    public class BonusArmorAbility : HeroAbility
    {
        public BonusArmorAbility(ILog log, RandomWithChance rand)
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
                "bonus_armor"
            };
        }

        protected override void onBeforeBattle()
        {
            // When a faction is set but no opposing hero belongs to it, no buff is added at all.
            // An undefined faction always grants the buff.
            if (_abilityData.target_faction != GOHeroFaction.undefined)
            {
                var heroes = _heroes.FindAll((hero) => hero.Side != _hero.Side
                                       && hero.Faction == _abilityData.target_faction);
                if (heroes.Count == 0)
                {
                    return;
                }
            }

            GOHeroBuff newBuff = createDefaultBuff(Data.GameObjects.BuffType.Positive, true);
            newBuff.ArmorCoef = _abilityData.armor_coef;
            // The faction is copied onto the buff, so whoever reads ArmorCoef can restrict it to
            // that faction.
            newBuff.TargetFaction = _abilityData.target_faction;
            newBuff.IsInfinite = true;
            addBuff(_hero, null, newBuff);
        }
    }
}
