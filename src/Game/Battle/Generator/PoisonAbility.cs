/*
 * Poisons the enemies the owner hits, and this ability is configured for a single enemy target.
 * Before damage, when the owner is the attacker, both turn hooks give each defender in the step
 * whose queued damage is above zero a new negative poison buff. The buff lasts duration rounds.
 * Both hooks then pass the step on to the base implementation.
 */
namespace Game.Battle.Generator
{
    using System;
    using Data.Battle;
    using Data.GameObjects;

    [Ability("poison")]
    public class PoisonAbility : HeroAbility
    {
        public PoisonAbility(ILog log, RandomWithChance rand) : base(log, rand)
        {
        }

        protected override AbilityEnemiesCount abilityEnemiesCount() { return AbilityEnemiesCount.Single; }
        protected override AbilitySide abilitySide() { return AbilitySide.Enemies; }

        public override BattleStep turnCorrectBeforeDamage(BattleStep step, HeroRole heroRole)
        {
            if (heroRole == HeroRole.Attacker)
            {
                for (int idx = 0; idx < step.Heroes.Length; idx++)
                {
                    // Defenders with no damage object or with zero damage are skipped, so a hit
                    // that deals nothing does not poison.
                    if (step.Heroes[idx].Role == HeroRole.Defender && step.Heroes[idx].Damage != null && step.Heroes[idx].Damage.fullDamage > 0)
                    {
                        GOHeroBuff buff = createDefaultBuff(BuffType.Negative, true);
                        buff.Poisoned = true;
                        buff.Rounds = _abilityData.duration;
                        // Poison strength comes from the owner's base damage, not from the hit.
                        // For example, BaseDamage 100 and damage_coef 0.3 give PoisonDamage 30.
                        buff.PoisonDamage = _hero.BaseDamage * _abilityData.damage_coef;
                        // A new buff object is created for each defender on each hit.
                        addBuff(_heroes[step.Heroes[idx].Id], null, buff);
                    }
                }
            }

            return base.turnCorrectBeforeDamage(step, heroRole);
        }

        public override BattleStep turnContinueCorrectBeforeDamage(BattleStep step, HeroRole heroRole)
        {
            // The same poisoning, applied during a continued turn.
            if (heroRole == HeroRole.Attacker)
            {
                for (int idx = 0; idx < step.Heroes.Length; idx++)
                {
                    if (step.Heroes[idx].Role == HeroRole.Defender && step.Heroes[idx].Damage != null && step.Heroes[idx].Damage.fullDamage > 0)
                    {
                        GOHeroBuff buff = createDefaultBuff(BuffType.Negative, true);
                        buff.Poisoned = true;
                        buff.Rounds = _abilityData.duration;
                        buff.PoisonDamage = _hero.BaseDamage * _abilityData.damage_coef;
                        addBuff(_heroes[step.Heroes[idx].Id], null, buff);
                    }
                }
            }
            return base.turnContinueCorrectBeforeDamage(step, heroRole);
        }
    }
}
