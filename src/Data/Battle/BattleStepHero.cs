/*
 * Records one hero's part in a battle step: id, role and side, plus healing, death, buff flags, a
 * Damage value and damage broken down by string key.
 */
using System.Collections.Generic;
using Game;
using Data.GameObjects;

namespace Data.Battle
{
    public class BattleStepHero
    {
        public int Id;
        public HeroRole Role;
        public HeroSide Side;
        public float Heal = 0;
        public bool IsDead;
        public bool AddBuff;
        public bool IsPositiveBuff;
        public Damage Damage = new Damage(null);
        public Dictionary<string, float> DetailedDamage = new Dictionary<string, float>();

        public BattleStepHero() {}
        /// <summary>
        /// Sets only id, role and side; every other field keeps its initial value.
        /// </summary>
        public BattleStepHero(ILog log, int id, HeroRole role, HeroSide side)
        {
            this.Id = id;
            this.Role = role;
            this.Side = side;
        }
    }



}
