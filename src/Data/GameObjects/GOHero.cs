/*
 * Models a hero's stats, prices, gear and abilities. It also derives values from them: current
 * health, which starts lazily and is clamped, liveness, the experience still needed for the next
 * level, whether the hero is a shooter, and the special and passive abilities found in
 * HeroAbilities. GOHeroAbility holds one ability's coefficients and buff settings.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;
using Game.Auxiliary;
using GameGUI.Windows.Gear;


namespace Data.GameObjects
{
    public class GOHero : Game.IHero
    {
        public string HeroName;
        public bool IsMale = false;

        public int Level;
        public int EnhanceLevel = 0;

        public GOHeroRarity Rarity;
        public HeroSide Side;
        public Game.Auxiliary.RecompenseHelper UpgradePrice;
        public Game.Auxiliary.RecompenseHelper UpgradeGearPrice;
        public Game.Auxiliary.RecompenseHelper EnhancePremiumPrice;
        public Game.Auxiliary.RecompenseHelper EnhanceBattlePointsPrice;

        public float BaseMaxHealth;
        /// <summary>
        /// Null until CurrentHealth is first read or set; protected, so subclasses can reach it.
        /// </summary>
        protected float? _currentHealth = null;

        public GOHeroFaction Faction = GOHeroFaction.undefined;

        public HeroType heroType;

        /// <summary>
        /// Linear scan that returns the first ability marked Special, or null when there is none.
        /// If several are marked, only the first is ever returned.
        /// </summary>
        public GOHeroAbility SpecialAbility
        {
            get
            {
                for (int i = 0; i < HeroAbilities.Count; i++)
                {
                    if (HeroAbilities[i].AbilityType == AbilityType.Special)
                    {
                        return HeroAbilities[i];
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Same scan, for AbilityType.Passive.
        /// </summary>
        public GOHeroAbility PassiveAbility
        {
            get
            {
                for (int i = 0; i < HeroAbilities.Count; i++)
                {
                    if (HeroAbilities[i].AbilityType == AbilityType.Passive)
                    {
                        return HeroAbilities[i];
                    }
                }
                return null;
            }
        }
        public int ExpToCurrentLvl;
        public int ExpToNextLvl;
        public int KillExperience;
        public float BaseInitiative;
        /// <summary>
        /// Starts as an empty array, so a new hero never has a null order.
        /// </summary>
        public string[] EnemiesOrder = new string[0];

        public int GearLevel;
        public float BaseDamage;
        public float BaseCritChance;
        public float BaseCritDamage;
        public int Weight;
        public float BaseWeight;

        public string ModelName;
        public string Weapon;

        public List<GearData> Gear;
        public List<GearWrapper> GearWrapped;

        public bool FatalityEnabled = true;
        public bool DamageDispersionEnabled = true;
        public List<GOHeroAbility> HeroAbilities = new List<GOHeroAbility>();
        public string TacticName = string.Empty;

        public string YoutubeId;

        public HeroBuffs HeroBuffs = new HeroBuffs();

        public bool IsEternal;

        public int MaxStamina;

        public Game.Auxiliary.IRandom dodgeRandom;

        /// <summary>
        /// Reading this starts CurrentHealth lazily, so a hero that was never given health is live
        /// exactly when BaseMaxHealth is above zero.
        /// </summary>
        public bool IsLive {
            get { return CurrentHealth > 0; }
        }

        public float CurrentHealth {
            // The first read copies BaseMaxHealth, so raising BaseMaxHealth later does not refill
            // health, although later sets are still capped by it.
            get {
                if (!_currentHealth.HasValue) {
                    _currentHealth = BaseMaxHealth;
                }
                return _currentHealth.Value;
            }
            set {
                // Zero or below becomes 0, or 10 for an eternal hero, which keeps IsLive true.
                // With BaseMaxHealth 100, setting -5 gives 0 (or 10 if eternal) and setting 130
                // gives 100.
                if (value <= 0) {
                    _currentHealth = IsEternal ? 10 : 0;
                }
                else if (value > BaseMaxHealth) {
                    _currentHealth = BaseMaxHealth;
                }
                else {
                    _currentHealth = value;
                }
            }
        }

        /// <summary>
        /// Experience between the current and next thresholds: ExpToNextLvl 1500 and
        /// ExpToCurrentLvl 1000 give 500. PlayerHeroExtension uses this for upgrade checks and
        /// level progress.
        /// </summary>
        public int ExpToLevelUp {
            get {
                return ExpToNextLvl - ExpToCurrentLvl;
            }
        }

        /// <summary>
        /// True only for these five hero types; any other type counts as a shooter only if it is
        /// added here.
        /// </summary>
        public bool IsShooter
        {
            get
            {
                return this.heroType == HeroType.Bowman
                    || this.heroType == HeroType.Dartman
                    || this.heroType == HeroType.Pistolero
                    || this.heroType == HeroType.Rifleman
                    || this.heroType == HeroType.TwoPistolMan;
            }
        }

        /// <summary>
        /// Lowercase read-only views of Level, EnhanceLevel, GearLevel and Gear.
        /// </summary>
        public int level { get { return Level; } }
        public int enhanceLevel { get { return EnhanceLevel; } }
        public int gearLevel { get { return GearLevel; } }
        public List<GearData> gearData { get { return Gear; } }
    }

    /// <summary>
    /// IsActive starts true, target_faction starts undefined, and the normal, good and perfect
    /// coefficients hold the initializer values until they are assigned.
    /// </summary>
    public class GOHeroAbility 
    {
        public string AbilityName;
        public AbilityType AbilityType;
        public float damage_add;
        public float damage_coef;
        public float armor_coef;
        public float attack_success;
        public float attack_fail;
        public float heal_coef;
        public float block_chance;
        public float add_rage_coef;
        public float add_rage;
        public int initiative_mod;
        public float crit_chance_static;
        public float crit_chance_mod;
        public float crit_damage;
        public float stamina_reduction_coef;
        public float additional_freeattack_chance;
        public int duration;
        public int buff_duration;
        public BuffType BuffType;
        public bool IsActive = true;

        public float normal_coef_low = 0.7f;
        public float normal_coef_high = 0.85f;
        public float good_coef_low = 0.95f;
        public float good_coef_high = 1.23f;
        public float perfect_coef = 1.5f;
        public GOHeroFaction target_faction = GOHeroFaction.undefined;

    }
}
