/*
 * Ability "block": before battle it gives its own hero an infinite passive buff carrying
 * block_chance, hidden from the interface. The attack abilities add the hero's BlockChance into
 * its dodge chance when it is hit.
 */
namespace Game.Battle.Generator
{
    using Data.Battle;
    using Data.GameObjects;

    [AbilityAttribute("block")]
    public class BlockAbility : HeroAbility
    {
        public BlockAbility(ILog log, RandomWithChance rand) 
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
                "block"
            };
        }

        protected override void onBeforeBattle()
        {
            GOHeroBuff newBuff = createDefaultBuff(Data.GameObjects.BuffType.Passive, false);
            newBuff.BlockChance = _abilityData.block_chance;
            newBuff.IsInfinite = true;
            // No step hero is passed, so no step is flagged and the buff goes straight into the
            // hero's buff list.
            addBuff(_hero, null, newBuff);
        }
    }
}
