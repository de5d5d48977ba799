/*
 * Ability "attack" for a basic single-target hit on an enemy. The target comes from the hero's
 * scripted EnemiesOrder while turns remain in it, and after that from the battle AI. In turn() the
 * enemy may dodge, which clears the step's damage. In turnContinued() the QTE result is mapped to
 * a damage factor, and a crit roll may add a multiplier.
 */
namespace Game.Battle.Generator
{
    using Data.Battle;
    using Data.GameObjects;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [AbilityAttribute("attack")]
    public class AttackAbility : HeroAbility
    {
        public AttackAbility(ILog log, RandomWithChance rand)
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

        /// <summary>
        /// Dodge roll for the first enemy: chance = BlockChance, plus MaleBlockChance when the
        /// attacker is male; it is forced to 0 when the enemy is stunned and capped at 0.9. For
        /// example, 0.3 block plus 0.2 male block is 0.5, so a random value of 0.42 dodges.
        /// </summary>
        protected override BattleStep correctTurnStep(BattleStep step)
        {
            if (_enemies.Length > 0 && _enemies[0] != null)
            {
                float dodgeChance = _enemies[0].HeroBuffs.BlockChance + (_hero.IsMale ? _enemies[0].HeroBuffs.MaleBlockChance : 0f);
                if (_enemies[0].HeroBuffs.Stun) dodgeChance = 0f;
                dodgeChance = Math.Min(0.90f, dodgeChance);

                _log.LogFormat(LogTag, "Current dodge chance: {0}", dodgeChance);

                // The float.Epsilon check skips the random draw entirely when the chance is zero,
                // so the enemy's dodge sequence is only consumed when a dodge is possible.
                if (dodgeChance > float.Epsilon)
                {
                    // The draw comes from the enemy's own dodgeRandom rather than _rand, so dodge
                    // rolls do not shift the crit and target sequence.
                    double dodgeValue = _enemies[0].dodgeRandom.next();
                    _log.LogFormat(LogTag, "Random dodge value: {0}", dodgeValue);

                    if (dodgeChance > dodgeValue)
                    {
                        // The failure sequence depends on the defender's side: a player defender
                        // gets DamageCauseFailure, anyone else the PvE variant.
                        step.ActionType = _enemies[0].Side == HeroSide.Player ? SequenceType.DamageCauseFailure : SequenceType.DamageCauseFailurePve;

                        for (int i = 0; i < step.Heroes.Length; i++)
                        {
                            // Entries with zero damage are left alone; every other step hero has
                            // its damage cleared under the "Dodge" label.
                            if (step.Heroes[i].Damage.fullDamage != 0)
                            {
                                step.Heroes[i].Damage.clear("Dodge", DamageType.Base);
                            }
                        }
                    }
                }
            }
            return step;
        }

        /// <summary>
        /// Turn ids are offset by one, so turn 1 reads EnemiesOrder[0]. Each entry is a string
        /// index into _heroes, and a non-numeric entry makes int.Parse throw. A scripted target is
        /// used even if it is dead.
        /// </summary>
        protected override GOHero getEnemy(HeroSide side)
        {
            int id = _battleGenerator.getTurnId - 1;

            if(id < _hero.EnemiesOrder.Length)
            {
                return _heroes[int.Parse(_hero.EnemiesOrder[id])];
            }
            else
            {
                // Once the script runs out, the AI chooses among live heroes of the requested
                // side; the last argument tells it whether the attacker is on the player side.
                List<GOHero> list = _heroes.FindAll((GOHero hero) => hero.Side == side && hero.IsLive);

                return _ai.getEnemy(_hero, list.ToArray(), _hero.Side == HeroSide.Player);
            }
        }

        protected override void onContinueTurn(float qteResult, GOHero enemy, BattleStepHero defender)
        {
            Damage damage = new Damage(_log, _hero, enemy);

            // Crits are allowed unless turnContinued was given data, which is then cast to bool,
            // so anything other than a bool or null throws.
            bool critEnable = true;
            if (_turnContinueData != null)
            {
                critEnable = (bool)_turnContinueData;
            }

            // QTE factor by band. Below 0.5 it is linear from normal_coef_low at 0 to
            // normal_coef_high at 0.5; for example, low 0.5, high 1.0 and a result of 0.25 give
            // 0.75. From 0.5 to 0.9 it is linear from good_coef_low to good_coef_high. From 0.9 to
            // 1 it is perfect_coef. Results outside 0..1 leave the factor at 0.
            float qte = 0;
            if (0 <= qteResult && qteResult < 0.5f)
                qte = 2 * (_abilityData.normal_coef_high - _abilityData.normal_coef_low) * qteResult + _abilityData.normal_coef_low;

            if (0.5f <= qteResult && qteResult < 0.9f)
                qte = 2.5f * (_abilityData.good_coef_high - _abilityData.good_coef_low) * qteResult + 2.25f * _abilityData.good_coef_low - 1.25f * _abilityData.good_coef_high;

            if (0.9 <= qteResult && qteResult <= 1)
                qte = _abilityData.perfect_coef;

            // With damage dispersion off, the factor is 1, so the QTE result has no effect on
            // damage.
            damage.applyMod("QTE", _hero.DamageDispersionEnabled ? qte : 1f, DamageType.QTE);

            float critChance = getCritChance(_hero, enemy);
            float? critDamage = _hero.HeroBuffs.CritDamage;
            // A CritDamage buff value replaces BaseCritDamage rather than adding to it.
            float currentCritDamage = critDamage.HasValue ? _hero.HeroBuffs.CritDamage.Value : _hero.BaseCritDamage;

            _log.LogFormat(LogTag, "Current crit chance: {0}; crit damage: {1}", critChance, currentCritDamage);

            if (critEnable && _rand.isChanceSuccess(critChance))
            {
                // The multiplier is crit damage plus the excess of CritDamageCoef over 1; for
                // example, 2.0 with a coef of 1.2 gives 2.2. Both the damage and the whole step
                // are flagged as crits.
                damage.applyMod("Crit", currentCritDamage + (_hero.HeroBuffs.CritDamageCoef - 1), DamageType.Crit);
                damage.critMod = currentCritDamage;
                damage.isCrit = true;
                _step.IsCrit = true;
            }

            defender.Damage = damage;
        }

        /// <summary>
        /// Crit chance starts from the base chance, and a buff's static chance replaces it when
        /// that chance is at least as high and the buff's faction is undefined or matches the
        /// enemy's. The flat mod is then added and the coef applied, with a cap of 0.9. For
        /// example, base 0.1, static 0.2, mod 0.05 and coef 1.5 give 0.375.
        /// </summary>
        private float getCritChance(GOHero hero, GOHero enemy)
        {
            float critChanceResult = hero.BaseCritChance;
            for (int i = 0; i < hero.HeroBuffs.Count; i++)
            {
                if (hero.HeroBuffs[i].CritChanceStatic >= critChanceResult)
                {
                    if (hero.HeroBuffs[i].TargetFaction == GOHeroFaction.undefined
                    || hero.HeroBuffs[i].TargetFaction == enemy.Faction)
                    {
                        critChanceResult = hero.HeroBuffs[i].CritChanceStatic;
                    }
                }
            }
            critChanceResult = (critChanceResult + _hero.HeroBuffs.CritChanceMod) * _hero.HeroBuffs.CritChanceCoef;

            critChanceResult = Math.Min(0.90f, critChanceResult);
            return critChanceResult;
        }
    }
}
