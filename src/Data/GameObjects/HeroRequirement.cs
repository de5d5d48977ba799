/*
 * Checks a PlayerHero against a required rarity and faction.
 */
using Game.Auxiliary;

namespace Data.GameObjects
{
  public class HeroRequirement
  {
    public GOHeroRarity hero_rarity;
    public string hero_faction;
  }

  public static class HeroRequirementExtension
  {
    const string AnyFaction = ":any";
    public static bool meets(this PlayerHero playerHero, HeroRequirement requirement)
    {
      // The faction check is skipped when anyFaction holds. Otherwise the string must equal the
      // hero's Faction.ToString() exactly, with case counting. Rarity must be equal, not merely at
      // least the required one.
      if (!requirement.anyFaction() && requirement.hero_faction != playerHero.goHero.Faction.ToString())
      {
        return false;
      }

      if (requirement.hero_rarity != playerHero.goHero.Rarity)
      {
        return false;
      }

      return true;
    }

    public static bool anyFaction(this HeroRequirement requirement)
    {
      string f = requirement.hero_faction;
      // Null, empty or ":any" all mean any faction.
      return string.IsNullOrEmpty(f) || f == AnyFaction;
    }
  }
}
