/*
 * Builds an itemised damage total for one hit from the attacker's base damage and the buffs of
 * both heroes. Each addDamage or applyMod call appends a labelled DamageRecord and updates
 * fullDamage, whose setter clamps the total to at least 1, while the records keep the raw
 * contributions. getDamageByTypes totals records by category, and ToDetailedString and log render
 * the breakdown.
 */
namespace Data.Battle
{
    using System;
    using System.Collections.Generic;
    using Data.GameObjects;

    public class Damage
    {
        private const string LogTag = "Damage";
        private float _fullDamage;
        private GOHero _hero;
        private GOHero _target;
        private ILog _log;

        public Damage()
        {
        }

        public Damage(ILog log, GOHero hero = null, GOHero target = null, float? randomDamage = null, bool isShooting = false)
        {
            _log = log;
            // Without both heroes no records are added and fullDamage stays at its default of 0,
            // because the clamping setter never runs; ToDetailedString then returns empty.
            if (hero == null || target == null)
            {
                return;
            }

            _hero = hero;
            _target = target;
            var baseDamage = randomDamage ?? _hero.BaseDamage;
            addDamage("Base", baseDamage, DamageType.Base);
            for (var i = 0; i < _hero.HeroBuffs.Count; i++)
            {
                var heroBuff = _hero.HeroBuffs[i];
                if (heroBuff.TargetFaction == GOHeroFaction.undefined || heroBuff.TargetFaction == _target.Faction)
                {
                    // Coefficients apply to the running total, so buffs compound in list order:
                    // base 100 with coef 0.2 adds 20 (giving 120), then coef 0.1 adds 12 (giving
                    // 132).
                    var heroBuffDamageValue = fullDamage * heroBuff.DamageCoef;
                    var dmgType = DamageType.Mod;
                    // Faction-ability buffs are recorded under Hate and other buffs under Mod, so
                    // getDamageByTypes can total them separately.
                    if (heroBuff.BuffAbilityType == AbilityType.Faction)
                    {
                        dmgType = DamageType.Hate;
                    }

                    if (heroBuffDamageValue != 0)
                    {
                        // The label shows DamageCoef + 1, the effective multiplier; coef 0.2 shows
                        // 1.2.
                        addDamage(
                            string.Format("{0} ({1})", heroBuff.BuffName, (heroBuff.DamageCoef + 1).ToString()),
                            heroBuffDamageValue,
                            dmgType);
                    }

                    if (heroBuff.AdditionalDamage != 0)
                    {
                        addDamage(
                            string.Format("{0} ({1})", heroBuff.BuffName, heroBuff.AdditionalDamage),
                            heroBuff.AdditionalDamage, dmgType);
                    }

                    // The range coefficient applies only when the attacker is a shooter, and it is
                    // recorded as Modification.
                    if (hero.IsShooter && heroBuff.RangeDamageCoef != 0)
                    {
                        var modDamage = fullDamage * heroBuff.RangeDamageCoef;
                        addDamage(
                            string.Format("{0} ({1})", heroBuff.BuffName, heroBuff.RangeDamageCoef),
                            modDamage, DamageType.Modification);
                    }
                }
            }

            for (var i = 0; i < _target.HeroBuffs.Count; i++)
            {
                var targetHeroBuff = _target.HeroBuffs[i];
                if (targetHeroBuff.TargetFaction == GOHeroFaction.undefined
                    || targetHeroBuff.TargetFaction == _hero.Faction)
                {
                    // Target armor subtracts from the running total: 132 with ArmorCoef 0.25 adds
                    // -33, leaving 99.
                    var heroBuffArmorValue = fullDamage * targetHeroBuff.ArmorCoef * -1;
                    if (heroBuffArmorValue != 0)
                    {
                        addDamage(
                            string.Format("{0} ({1})", targetHeroBuff.BuffName, targetHeroBuff.ArmorCoef.ToString()),
                            heroBuffArmorValue,
                            DamageType.Mod);
                    }
                }
            }
        }

        private class DamageRecord
        {
            public string effectName;
            public float value;
            public DamageType type;
        }

        private List<DamageRecord> damageList = new List<DamageRecord>();

        public float fullDamage
        {
            get { return _fullDamage; }
            private set
            {
                _fullDamage = value;
                // Adding -150 to 99 leaves the total at 1, while the record still holds -150.
                if (_fullDamage < 1)
                {
                    _fullDamage = 1;
                }
            }
        }

        // Crit Section
        public bool isCrit { get; set; }

        public float critMod { get; set; }

        public void addDamage(string name, float damage, DamageType dmgType)
        {
            this.damageList.Add(new DamageRecord()
            {
                effectName = "+ " + name,
                value = damage,
                type = dmgType
            });

            this.fullDamage += damage;
        }

        public void applyMod(string name, float mod, DamageType dmgType)
        {
            this.damageList.Add(new DamageRecord()
            {
                effectName = "+ " + string.Format("{0} ({1})", name, mod.ToString()),
                value = this.fullDamage * (mod - 1),
                type = dmgType
            });
            this.fullDamage = this.fullDamage * mod;
        }

        public void clear(string name, DamageType dmgType)
        {
            // applyMod with 0 records minus the current total, but the setter clamps the result to
            // 1, so the field is then set directly to reach exactly 0.
            this.applyMod(name, 0, dmgType);
            _fullDamage = 0;
        }

        public float getDamageByTypes(params DamageType[] dmgTypes)
        {
            float result = 0;
            for (int i = 0; i < damageList.Count; i++)
            {
                // Sums the raw record values, which can differ from fullDamage once clamping has
                // applied.
                if (Array.IndexOf(dmgTypes, damageList[i].type) > -1)
                {
                    result += damageList[i].value;
                }
            }
            return result;
        }

        public override string ToString()
        {
            return this.fullDamage.ToString();
        }

        public string ToDetailedString(bool isShowHeroes)
        {
            // A breakdown is produced only for damage built with a log and both heroes.
            if (_log == null
                || _hero == null
                || _target == null)
            {
                return string.Empty;
            }

            var result = string.Empty;
            for (int i = 0; i < damageList.Count; i++)
            {
                result += string.Format(
                    "{0}: {1}\n",
                    damageList[i].effectName,
                    damageList[i].value);
            }

            if (!string.IsNullOrEmpty(result))
            {
                result += string.Format("<b>{0}: {1}</b>", "Result", this.fullDamage.ToString());

                if (isShowHeroes)
                {
                    // Prefixes the breakdown with both heroes' names and levels.
                    result = string.Format("{0} (lvl: {1}) vs {2} (lvl: {3}):\n{4}",
                        _hero.HeroName, _hero.Level, _target.HeroName, _target.Level,
                        result);
                }
            }

            return result;
        }

        public void log()
        {
            if (_log == null)
            {
                return;
            }

            var result = ToDetailedString(true);
            if (!string.IsNullOrEmpty(result))
            {
                _log.Log(LogTag, result, false);
            }
        }
    }
}
