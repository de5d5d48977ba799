/*
 * Before battle, adds add_rage to the owner's whole side through the battle generator, then runs
 * the base setup.
 */
namespace Game.Battle.Generator
{
    using Data.GameObjects;

    [Ability("init_rage")]
    public class InitialRageAbility : HeroAbility
    {
        public InitialRageAbility(ILog log, RandomWithChance rand) : base(log, rand)
        {
        }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Self; }
        protected override AbilitySide abilitySide() { return AbilitySide.Allies; }

        protected override void onBeforeBattle()
        {
            // The rage goes to the side as a whole, not only to the owner.
            _battleGenerator.addRageToSide(_hero.Side, _abilityData.add_rage);
            base.onBeforeBattle();
        }
    }
}
