/*
 * Ability "additional_freeattack" that only declares a single allied target; it overrides no
 * hooks, so its turns run the base template logic unchanged.
 */
namespace Game.Battle.Generator
{
    using Data.GameObjects;

    [AbilityAttribute("additional_freeattack")]
    public class AdditionalFreeattackAbility : HeroAbility
    {
        public AdditionalFreeattackAbility(ILog log, RandomWithChance rand) 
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
    }
}
