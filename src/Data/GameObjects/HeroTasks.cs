/*
 * Hero tasks keyed by string: each holds status, timing, required team slots as HeroRequirement
 * entries, the run team as strings, base and bonus rewards, and display text.
 */
using Game.Auxiliary;
using System.Collections.Generic;

namespace Data.GameObjects
{
  public class HeroTasks
  {
    public Dictionary<string, HeroTaskData> active;
  }

  public class HeroTaskData
  {
    public enum Status
    {
      open,
      run,
      complete,
      /// <summary>
      /// Alias of run with the same underlying value, so either name compares equal.
      /// </summary>
      IN_PROGRESS = run,
    }

    public class Localization
    {
      public string title;
      public string description;
    }

    public string ident;
    public Status status;
    public int duration;
    public long ending_at;
    public int bonus;
    public List<HeroRequirement> team;
    public List<string> run_team;
    public float req_weight;
    public RecompenseHelper base_rewards;
    public RecompenseHelper bonus_rewards;
    public Localization l10n;
    public string picture;
    public GOHeroRarity rarity;
  }
}
