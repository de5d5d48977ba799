/*
 * Holds one effect on a hero: who applied it, how many rounds it lasts, and a set of additive and
 * multiplicative stat modifiers, plus flags for stun, poison and provocation. Subtype sorts the
 * buff by checking which of these modifiers are set.
 */
using System;

namespace Data.GameObjects
{
  public class GOHeroBuff
  {
    public string BuffName;
    public bool IsActive;
    public bool ShowInInterface;
    public GOHero Buffer;
    public bool RemoveOnBufferDeath;
    public int Rounds;
    public bool IsInfinite;
    public AbilityType BuffAbilityType;
    public BuffType BuffType;

    public float AdditionalDamage;
    public float DamageCoef;
    public float RangeDamageCoef;
    public float ArmorCoef;
    public float AdditionalRageCoef;
    public float SpecialRageValue;
    public float CritChanceCoef;
    public float CritChanceMod;
    /// <summary>
    /// Starts at -1, unlike the neighbouring modifiers, which start at 0; CritDamage below does the
    /// same.
    /// </summary>
    public float CritChanceStatic = -1;
    public float CritDamageCoef;
    public float CritDamage = -1;
    public float SelfDamagePercent;
    public float BlockChance;
    public float MaleBlockChance;
    public float AdditionalHealth;
    /// <summary>
    /// Defaults to 1, not 0 like the other coefficients.
    /// </summary>
    public float StaminaReductionCoef = 1;
    public bool Stun = false;
    public bool Poisoned = false;
    public bool PoisonedPassive = false;
    public float PoisonDamage;

    public GOHero Provoker;
    public GOHeroFaction TargetFaction = GOHeroFaction.undefined;

    public int InitiativeMod;

    public BuffSubtype Subtype
    {
      get
      {
        if (BuffType == BuffType.Passive)
        {
          return BuffSubtype.Passive;
        }

        // Attack is checked before Defend. A buff with DamageCoef 0.1 and ArmorCoef 0.2 is Attack,
        // while one with only ArmorCoef 0.2 is Defend. PoisonedPassive and the crit fields play no
        // part in the choice.
        if (AdditionalDamage != 0 || DamageCoef != 0 || RangeDamageCoef != 0 || Stun || Provoker != null || Poisoned)
        {
          return BuffSubtype.Attack;
        }
        if (ArmorCoef != 0 || BlockChance != 0)
        {
          return BuffSubtype.Defend;
        }
        return BuffSubtype.Passive;
      }
    }
  }
}
