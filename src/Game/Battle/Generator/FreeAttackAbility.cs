/*
 * Ability "free_attack", a free hit on one enemy. In turn() the step becomes a free-hit sequence.
 * In turnContinued() the enemy may dodge, which turns the step into a failure and wipes its
 * damage; otherwise the step is a free hit whose damage depends only on whether the QTE result is
 * positive.
 */
namespace Game.Battle.Generator
{
    using Data.Battle;
    using Data.GameObjects;
    using System;
    using UnityEngine;

    [AbilityAttribute("free_attack")]
    public class FreeAttackAbility : HeroAbility
    {
        public FreeAttackAbility(ILog log, RandomWithChance rand)
            : base(log, rand)
        {
        }

        protected override AbilityEnemiesCount abilityEnemiesCount()
        {
            return AbilityEnemiesCount.Single;
        }

        protected override AbilitySide abilitySide()
        {
            return AbilitySide.Enemies;
        }

        protected override BattleStep correctTurnStep(BattleStep step)
        {
            BattleStep newStep = base.correctTurnStep(step);
            stepCorrect(newStep);
            return newStep;
        }

        /// <summary>
        /// The dodge uses the same rules as a basic attack: block plus male block, zero when
        /// stunned, capped at 0.9.
        /// </summary>
        protected override BattleStep correctTurnContinueStep(BattleStep step)
        {
            if (_enemies.Length > 0 && _enemies[0] != null)
            {
                float dodgeChance = _enemies[0].HeroBuffs.BlockChance + (_hero.IsMale ? _enemies[0].HeroBuffs.MaleBlockChance : 0f);

                if (_enemies[0].HeroBuffs.Stun) dodgeChance = 0f;
                dodgeChance = Math.Min(0.90f, dodgeChance);

                _log.LogFormat(LogTag, "Current dodge chance: {0}", dodgeChance);

                if (dodgeChance > float.Epsilon)
                {
                    double dodgeValue = _enemies[0].dodgeRandom.next();
                    _log.LogFormat(LogTag, "Random dodge value: {0}", dodgeValue);

                    if (dodgeChance > dodgeValue)
                    {
                        step.ActionType = _enemies[0].Side == HeroSide.Player ? SequenceType.DamageCauseFailure : SequenceType.DamageCauseFailurePve;
                        // A dodged free attack loses its special name and returns early, so the
                        // free-hit action type below is not applied.
                        step.SpecialName = string.Empty;

                        for (int i = 0; i < step.Heroes.Length; i++)
                        {
                            if (step.Heroes[i].Damage.fullDamage != 0)
                            {
                                step.Heroes[i].Damage.clear("Dodge", DamageType.Base);
                            }
                        }

                        return step;
                    }
                }
            }

            stepCorrect(step);
            return step;
        }

        private void stepCorrect(BattleStep step)
        {
            // The sequence follows the attacker's side, since Heroes[0] is always the attacker.
            step.ActionType = step.Heroes[0].Side == HeroSide.Player ? SequenceType.FreeHitPerson : SequenceType.FreeHitPig;
        }

        protected override void onContinueTurn(float qteResult, GOHero enemy, BattleStepHero defender)
        {
            Damage damage = new Damage(_log, _hero, enemy);
            if (qteResult > 0)
            {
                // Any positive QTE result gives the flat attack_success multiplier; otherwise the
                // damage is cleared.
                damage.applyMod("QTE", _abilityData.attack_success, DamageType.QTE);
            }
            else
            {
                damage.clear("QTE", DamageType.QTE);
            }

            defender.Damage = damage;
        }
    }
}
