/*
 * Ability "taunt_block", a TauntAbility subclass whose cast also gives the caster a positive
 * block-chance buff named "taunt_block". The buff lasts buff_duration rounds, and the attacker's
 * step entry is flagged to show it.
 */
namespace Game.Battle.Generator
{
    using Data.Battle;
    using Data.GameObjects;

    [AbilityAttribute("taunt_block")]
    public class TauntBlockAbility : TauntAbility
    {
        public TauntBlockAbility(ILog log, RandomWithChance rand) 
            : base(log, rand)
        {
        }

        protected override string[] buffNames()
        {
            return new string[]
            {
                "taunt",
                "taunt_block"
            };
        }

        protected override void onCastSelf(GOHero hero, BattleStepHero attacker)
        {
            GOHeroBuff newBuff = createDefaultBuff(Data.GameObjects.BuffType.Positive, true);
            newBuff.BlockChance = _abilityData.block_chance;
            // This replaces the default "taunt" name with the second entry, and buff_duration
            // replaces duration.
            newBuff.BuffName = buffNames()[1];
            newBuff.Rounds = _abilityData.buff_duration;
            addBuff(hero, attacker, newBuff);
        }
    }
}
