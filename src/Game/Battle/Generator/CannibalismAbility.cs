/*
 * Heals the attacking side when one of its hits is about to kill a defender. Before damage is
 * applied, both turn hooks compare each defender's current health with the damage queued for it in
 * the step. If any defender would drop to zero or below and the owner is acting as attacker, every
 * attacker entry in the step gets extra healing and the step is tagged with this ability's data.
 * Both hooks then pass the step on to the base implementation.
 */
namespace Game.Battle.Generator
{
    using Data.Battle;
    using Data.GameObjects;
    using System;

    [Ability("kill_heal")]
    public class CannibalismAbility : HeroAbility
    {
        public CannibalismAbility(ILog log, RandomWithChance rand) : base(log, rand)
        {
        }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Single; }
        protected override AbilitySide abilitySide() { return AbilitySide.Allies; }

        public override BattleStep turnCorrectBeforeDamage(BattleStep step, HeroRole heroRole)
        {
            // Step entry Ids index _heroes directly, so each defender's live health can be read
            // from its entry.
            var defenders = Array.FindAll(step.Heroes, (hero) => { return hero.Role == HeroRole.Defender; });
            bool isKill = false;
            for (int idx = 0; idx < defenders.Length; idx++)
            {
                GOHero attacked = _heroes[defenders[idx].Id];
                // A defender counts as killed when health minus queued damage is at most zero. For
                // example, 50 health against 60 full damage gives -10, and the scan stops at that
                // first defender.
                if (attacked.CurrentHealth - defenders[idx].Damage.fullDamage <= 0f) { isKill = true; break; }
            }

            if (heroRole == HeroRole.Attacker && isKill)
            {
                for (int idx = 0; idx < step.Heroes.Length; idx++)
                {
                    if (step.Heroes[idx].Role == HeroRole.Attacker)
                    {
                        step.PassiveAbility = _abilityData;
                        // Heal is added to rather than replaced, so healing already queued is
                        // kept. With BaseMaxHealth 1000 and heal_coef 0.2, each attacker entry
                        // gains 200.
                        step.Heroes[idx].Heal += _heroes[step.Heroes[idx].Id].BaseMaxHealth * _abilityData.heal_coef;
                    }
                }
            }

            return base.turnCorrectBeforeDamage(step, heroRole);
        }

        public override BattleStep turnContinueCorrectBeforeDamage(BattleStep step, HeroRole heroRole)
        {
            // The same kill check and heal as the first hook, run for a continued turn.
            var defenders = Array.FindAll(step.Heroes, (hero) => { return hero.Role == HeroRole.Defender; });
            bool isKill = false;
            for (int idx = 0; idx < defenders.Length; idx++)
            {
                GOHero attacked = _heroes[defenders[idx].Id];
                if (attacked.CurrentHealth - defenders[idx].Damage.fullDamage <= 0f) { isKill = true; break; }
            }

            if (heroRole == HeroRole.Attacker && isKill)
            {
                for (int idx = 0; idx < step.Heroes.Length; idx++)
                {
                    if (step.Heroes[idx].Role == HeroRole.Attacker)
                    {
                        step.PassiveAbility = _abilityData;
                        step.Heroes[idx].Heal += _heroes[step.Heroes[idx].Id].BaseMaxHealth * _abilityData.heal_coef;
                    }
                }
            }

            return base.turnContinueCorrectBeforeDamage(step, heroRole);
        }
    }
}
