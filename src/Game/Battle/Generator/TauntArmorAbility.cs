/*
 * Ability "taunt_armor", a TauntAbility subclass whose cast also gives the caster a positive armor
 * buff named "taunt_armor". The buff lasts buff_duration rounds, and the attacker's step entry is
 * flagged to show it.
 */
namespace Game.Battle.Generator
{
    using Data.Battle;
    using Data.GameObjects;

    [AbilityAttribute("taunt_armor")]
    public class TauntArmorAbility : TauntAbility
    {
        public TauntArmorAbility(ILog log, RandomWithChance rand) 
            : base(log, rand)
        {
        }

        protected override string[] buffNames()
        {
            return new string[]
            {
                "taunt",
                "taunt_armor"
            };
        }

        protected override void onCastSelf(GOHero hero, BattleStepHero attacker)
        {
            GOHeroBuff newBuff = createDefaultBuff(Data.GameObjects.BuffType.Positive, true);
            newBuff.ArmorCoef = _abilityData.armor_coef;
            // This replaces the default "taunt" name with the second entry, and buff_duration
            // replaces duration.
            newBuff.BuffName = buffNames()[1];
            newBuff.Rounds = _abilityData.buff_duration;
            addBuff(hero, attacker, newBuff);
        }
    }
}
