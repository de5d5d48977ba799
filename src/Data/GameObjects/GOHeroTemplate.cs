/*
 * Plain data shapes for a hero template: identity, rarity, faction and prefabs, base parameters
 * with an ability map keyed by string, and a list of per-grade level stats. toGradeLevel copies
 * the base parameters into a grade-level object.
 */
using System.Collections.Generic;

namespace Data.GameObjects
{
  public class GOHeroTemplate
  {
    public string ident;
    public HeroType type;
    public GOHeroRarity rarity;
    public GOHeroFaction faction = GOHeroFaction.undefined;
    public string weapon_prefab;
    public string model_prefab;
    public GOHeroTemplateParams parameters;
    public List<GOHeroTemplateGradeLevel> levels;
    public string tactic;
    public int gender;
    public string youtube_id;
  }

  public class GOHeroTemplateParams
  {
    public string model_prefab;
    public string weapon_prefab;
    public float hp;
    public float d;
    public int pr;
    public float crit;
    public double crit_k;
    public int stamina;
    public float weight;
    public int base_kill_exp;
    public int level2_exp;
    public Dictionary<string, GOHeroTemplateAbility> abilities;

    public double w_coef_hp;
    public double w_coef_d;
    public double w_coef_crit;
    public double w_coef_pr;

    /// <summary>
    /// Copies only crit, d, hp and weight, so the result has exp 0 and price null. crit_k and the
    /// w_coef_* values are not carried over. Each call returns a new object.
    /// </summary>
    public GOHeroTemplateGradeLevel toGradeLevel()
    {
      var result = new GOHeroTemplateGradeLevel
      {
        crit = this.crit,
        d = this.d,
        hp = this.hp,
        weight = this.weight
      };
      return result;
    }
  }

  public class GOHeroTemplateGradeLevel
  {
    public float hp;
    public float d;
    public float crit;
    public float weight;
    public int exp;
    public Game.Auxiliary.RecompenseHelper price;
  }

  public class GOHeroTemplateAbility
  {
    public string type;
    public float attack_success;
    public float attack_fail;

    public float damage_coef;
    public int damage_add;
    public float armor_coef;

    public float heal_coef;
    public float block_chance;
    public float add_rage_coef;
    public float add_rage;

    public int initiative_mod;
    public float crit_chance_mod;

    public float additional_freeattack_chance;
    public int duration;
    public int buff_duration;
    /// <summary>
    /// These defaults (-1, -1, 1) and target_faction match the defaults of the like-named fields on
    /// GOHeroBuff.
    /// </summary>
    public float crit_chance_static = -1;
    public float crit_damage = -1;
    public float stamina_reduction_coef = 1;
    public GOHeroFaction target_faction = GOHeroFaction.undefined;
  }
}
