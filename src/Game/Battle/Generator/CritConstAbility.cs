/*
 * Gives the owner a lasting static crit chance buff that can be tied to one enemy faction. When a
 * target faction is set, the buff is created only if the opposing side has a hero of that faction.
 * After each damage step it is removed once no hero of that faction is left alive. When the
 * faction is undefined, the buff is always created and this code never removes it.
 */
namespace Game.Battle.Generator
{
    using System.Collections.Generic;
    using Data.Battle;
    using Data.GameObjects;

    [Ability("faction_crit")]
    public class CritConstAbility : HeroAbility
    {
        /// <summary>
        /// Holds the buff this ability placed on the owner so it can be removed later. It is null
        /// before setup, when no target enemy existed, and after removal.
        /// </summary>
        private GOHeroBuff _currentBuff;

        public CritConstAbility(ILog log, RandomWithChance rand) : base(log, rand) { }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Single; }
        protected override AbilitySide abilitySide() { return AbilitySide.Allies; }
        protected override string[] buffNames() { return new string[] { "faction_crit" }; }

        protected override void onBeforeBattle()
        {
            if (_abilityData.target_faction != GOHeroFaction.undefined)
            {
                List<GOHero> targets = _heroes.FindAll((hero) => { return hero.Side != _hero.Side && hero.Faction == _abilityData.target_faction; });
                // Returning early leaves _currentBuff null, which also turns off the check that
                // runs after damage.
                if (targets.Count == 0) { return; }
            }

            _currentBuff = createDefaultBuff(BuffType.Positive, true);
            _currentBuff.CritChanceStatic = _abilityData.crit_chance_static;
            _currentBuff.TargetFaction = _abilityData.target_faction;
            _currentBuff.IsInfinite = true;
            addBuff(_hero, null, _currentBuff);
        }

        public override BattleStep turnCorrectAfterDamage(BattleStep step, HeroRole heroRole)
        {
            if (_abilityData.target_faction != GOHeroFaction.undefined &&
                _currentBuff != null)
            {
                // Unlike the setup check, this one also requires the enemy to be alive.
                List<GOHero> targets = _heroes.FindAll((hero) => { return hero.Side != _hero.Side && hero.Faction == _abilityData.target_faction && hero.IsLive; });
                if (targets.Count == 0)
                {
                    // Clearing the field means the removal runs only once.
                    _hero.HeroBuffs.removeBuff(_currentBuff);
                    _currentBuff = null;
                }
            }
            return base.turnCorrectAfterDamage(step, heroRole);
        }
    }
}
