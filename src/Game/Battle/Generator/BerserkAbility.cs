/*
 * Ability "berserk" on the caster itself: after each continued turn it recomputes a damage bonus
 * that grows as the hero's health falls. It keeps one infinite positive "berserk" buff while the
 * bonus is worthwhile and removes the buff once it is not.
 */
namespace Game.Battle.Generator
{
    using Data.Battle;
    using Data.GameObjects;
    using UnityEngine;

    [AbilityAttribute("berserk")]
    public class BerserkAbility : HeroAbility
    {
        public BerserkAbility(ILog log, RandomWithChance rand)
            : base(log, rand)
        {
        }

        protected override AbilityEnemiesCount abilityEnemiesCount()
        {
            return AbilityEnemiesCount.Self;
        }

        protected override AbilitySide abilitySide()
        {
            return AbilitySide.Allies;
        }

        protected override string[] buffNames()
        {
            return new string[]
            {
                "berserk"
            };
        }

        public override BattleStep turnContinueCorrectAfterDamage(BattleStep step, HeroRole heroRole)
        {
            GOHeroBuff currentBuff = null;
            // The bonus is 1 at full health or when max health is 0, so there is no division by
            // zero. Otherwise Mathf.Lerp runs from 1 toward damage_coef by the missing-health
            // fraction, clamped to 0..1; a fraction of 0.7 with a damage_coef of 2 gives 1.7.
            float damageCoef = _hero.BaseMaxHealth == 0 || _hero.CurrentHealth == _hero.BaseMaxHealth ?
                1: Mathf.Lerp(1, _abilityData.damage_coef, (1 - (_hero.CurrentHealth / _hero.BaseMaxHealth)));

            // If several buffs share the name, the last matching one is the one updated or
            // removed.
            for (int i = 0; i < _hero.HeroBuffs.Count; i++)
            {
                if (_hero.HeroBuffs[i].BuffName == "berserk")
                {
                    currentBuff = _hero.HeroBuffs[i];
                }
            }

            // Below a 1.05 multiplier the buff is removed rather than kept at a tiny bonus; above
            // it, the buff is created once and then only its DamageCoef is updated.
            if (damageCoef < 1.05f)
            {
                if (currentBuff != null)
                {
                    _hero.HeroBuffs.removeBuff(currentBuff);
                }
            }
            else
            {
                if(currentBuff == null)
                {
                    currentBuff = createDefaultBuff(BuffType.Positive, true);
                    currentBuff.IsInfinite = true;
                    currentBuff.IsActive = true;
                    addBuff(_hero, null, currentBuff);
                }

                // DamageCoef stores only the excess over 1, so a multiplier of 1.7 is stored as
                // 0.7.
                currentBuff.DamageCoef = damageCoef - 1f;
            }
            return base.turnContinueCorrectAfterDamage(step, heroRole);
        }
    }
}
