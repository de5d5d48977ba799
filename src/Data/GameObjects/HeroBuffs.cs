using System;
using System.Collections.Generic;

namespace Data.GameObjects
{
    /// <summary>
    /// The buffs on one hero in battle and their summed effects: chances and bonuses add up,
    /// coefficients start at 1 and add, stamina coefficients multiply.
    /// </summary>
    public class HeroBuffs
    {
        private readonly List<GOHeroBuff> _buffs = new List<GOHeroBuff>();

        public GOHeroBuff this[int index] { get { return _buffs[index]; } }

        public int Count { get { return _buffs.Count; } }

        public void addBuff(GOHeroBuff buff)
        {
            buff.IsActive = true;
            _buffs.Add(buff);
        }

        public void removeBuff(GOHeroBuff buff)
        {
            buff.IsActive = false;
            _buffs.Remove(buff);
        }

        public float BlockChance { get { return sum(b => b.BlockChance); } }
        public float MaleBlockChance { get { return sum(b => b.MaleBlockChance); } }
        public float CritChanceMod { get { return sum(b => b.CritChanceMod); } }
        public float CritChanceCoef { get { return 1 + sum(b => b.CritChanceCoef); } }
        public float CritDamageCoef { get { return 1 + sum(b => b.CritDamageCoef); } }
        public float AdditionalHealth { get { return sum(b => b.AdditionalHealth); } }
        public float AdditionalRageCoef { get { return sum(b => b.AdditionalRageCoef); } }

        /// <summary>
        /// The damage bonus of the buffs that are not bound to a faction.
        /// </summary>
        public float DamageBonusAllFractions
        {
            get { return sum(b => b.TargetFaction == GOHeroFaction.undefined ? b.DamageCoef : 0); }
        }

        public float StaminaReductionCoef
        {
            get
            {
                float result = 1;
                for (int i = 0; i < _buffs.Count; i++)
                    result *= _buffs[i].StaminaReductionCoef;
                return result;
            }
        }

        public bool Stun { get { return _buffs.Exists(b => b.Stun); } }
        public bool Poisoned { get { return _buffs.Exists(b => b.Poisoned); } }

        /// <summary>
        /// The latest living provoker, or null.
        /// </summary>
        public GOHero Provoker
        {
            get
            {
                GOHeroBuff buff = _buffs.FindLast(b => b.Provoker != null && b.Provoker.IsLive);
                return buff != null ? buff.Provoker : null;
            }
        }

        /// <summary>
        /// The highest crit damage override (a value from 0 up), or null when no buff sets one.
        /// </summary>
        public float? CritDamage
        {
            get
            {
                float? result = null;
                for (int i = 0; i < _buffs.Count; i++)
                    if (_buffs[i].CritDamage >= 0 && (!result.HasValue || _buffs[i].CritDamage > result.Value))
                        result = _buffs[i].CritDamage;
                return result;
            }
        }

        public int positiveBuffsCount()
        {
            return _buffs.FindAll(b => b.ShowInInterface && b.BuffType == BuffType.Positive).Count;
        }

        public int negativeBuffsCount()
        {
            return _buffs.FindAll(b => b.ShowInInterface && b.BuffType == BuffType.Negative).Count;
        }

        private float sum(Func<GOHeroBuff, float> value)
        {
            float result = 0;
            for (int i = 0; i < _buffs.Count; i++)
                result += value(_buffs[i]);
            return result;
        }
    }
}
