/*
 * GOMissionHero exposes its raw fields through the IHero interface as read-only properties.
 * GOMission holds a mission's progress: its active and finished episode keys, per-episode state
 * and per-encounter extras.
 */
using System.Collections.Generic;
using Game;

namespace Data.GameObjects
{
  public class EncounterExtra
  {
    public int l;
  }

  public class GOMissionHero : IHero
  {
    public string id;
    public int l; // level
    public int enhancement; //enhancement level
    public int gear_level; // gear level
    public List<GearData> gear;


    public int level
    {
      get { return l; }
    }

    public int enhanceLevel
    {
      get { return enhancement; }
    }

    public int gearLevel
    {
      get { return gear_level; }
    }

    /// <summary>
    /// Returns the gear list itself, so changes made through it affect this hero.
    /// </summary>
    public List<GearData> gearData
    {
      get { return gear; }
    }
  }

  public class GOMission
  {
    public string id;

    public int level;

    public List<string> active_episodes;
    public List<string> finished_episodes;

    public Dictionary<string, GOLevelObjectState> episodes;

    public Dictionary<string, EncounterExtra> encounter;

    public string mid;
  }
}
