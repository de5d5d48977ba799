/*
 * Ability "aoe_free_attack" that hits every live enemy at once. Both steps are switched to
 * free-hit sequences, the QTE result only decides between a fixed multiplier and no damage, and
 * each enemy rolls its own dodge.
 */
namespace Game.Battle.Generator
{
    using Data.Battle;
    using Data.GameObjects;
    using System;
    using UnityEngine;

    [AbilityAttribute("aoe_free_attack")]
    public class FreeAttackAOEAbility : HeroAbility
    {
        public FreeAttackAOEAbility(ILog log, RandomWithChance rand) 
            : base(log, rand)
        {
        }

        protected override AbilityEnemiesCount abilityEnemiesCount()
        {
            return AbilityEnemiesCount.Multiple;
        }

        protected override AbilitySide abilitySide()
        {
            return AbilitySide.Enemies;
        }

        protected override BattleStep correctTurnStep(BattleStep step)
        {
            // The base correction returns the step unchanged; it is called so that any base
            // behaviour stays in the chain.
            BattleStep newStep = base.correctTurnStep(step);
            correctTurnStepImpl(newStep);
            return newStep;
        }

        private void correctTurnStepImpl(BattleStep step)
        {
            // Heroes[0] is always the attacker, so the sequence follows the attacker's side:
            // player attackers get FreeHitPerson, others FreeHitPig.
            step.ActionType = step.Heroes[0].Side == HeroSide.Player ? SequenceType.FreeHitPerson : SequenceType.FreeHitPig;
            // With exactly one defender, the name is changed to "free_attack" so it plays like a
            // single free hit; otherwise it keeps the "aoe_free_attack" name from templateStep.
            if (isNotAlreadyAOE(step))
            {
                step.SpecialName = "free_attack";
            }
        }

        protected override void onContinueTurn(float qteResult, GOHero enemy, BattleStepHero defender)
        {
            Damage damage = new Damage(_log, _hero, enemy);
            // Any positive QTE result applies the flat attack_success multiplier; zero or negative
            // clears the damage.
            if (qteResult > 0)
            {
                damage.applyMod("QTE", _abilityData.attack_success, DamageType.QTE);
            }
            else
            {
                damage.clear("QTE", DamageType.QTE);
            }

            defender.Damage = damage;
        }

        protected override BattleStep correctTurnContinueStep(BattleStep step)
        {
            correctTurnStepImpl(step);

            // Each enemy's dodge is rolled independently from its own dodgeRandom, using the same
            // block, male-block, stun and 0.9 cap rules as a single attack.
            for (int i = 0; i < _enemies.Length; i++)
            {
                GOHero enemy = _enemies[i];
                float dodgeChance = enemy.HeroBuffs.BlockChance + (_hero.IsMale ? enemy.HeroBuffs.MaleBlockChance : 0f);

                if (enemy.HeroBuffs.Stun) dodgeChance = 0f;
                dodgeChance = Math.Min(0.90f, dodgeChance);

                _log.LogFormat(LogTag, "Current dodge chance: {0}", dodgeChance);

                if (dodgeChance > float.Epsilon)
                {
                    double dodgeValue = enemy.dodgeRandom.next();
                    _log.LogFormat(LogTag, "Random dodge value: {0}", dodgeValue);

                    if (dodgeChance > dodgeValue)
                    {
                        // The whole step only becomes a failure sequence when there is a single
                        // defender; with several defenders the AOE sequence stays and only the
                        // dodging enemy loses its damage.
                        if (isNotAlreadyAOE(step))
                        {
                            step.ActionType = enemy.Side == HeroSide.Player ? SequenceType.DamageCauseFailure : SequenceType.DamageCauseFailurePve;
                            step.SpecialName = string.Empty;
                        }

                        for (int j = 0; j < step.Heroes.Length; j++)
                        {
                            // Step heroes are matched to the enemy by turning their Id back into a
                            // hero in _heroes.
                            if (_heroes[step.Heroes[j].Id] == enemy && step.Heroes[j].Damage.fullDamage != 0)
                            {
                                step.Heroes[j].Damage.clear("Dodge", DamageType.Base);
                            }
                        }
                    }
                }
            }
            return step;
        }

        /// <summary>
        /// Counts defenders to decide whether the step is really single-target.
        /// </summary>
        private bool isNotAlreadyAOE(BattleStep step)
        {
            return Array.FindAll(step.Heroes, (BattleStepHero hero) => { return hero.Role == HeroRole.Defender; }).Length == 1;
        }
    }
}
