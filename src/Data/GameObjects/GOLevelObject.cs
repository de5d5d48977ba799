/*
 * Data shapes for one level object: its actions, enemy troop and battle settings, its runtime
 * state, and a wrapper pairing template and state with a lock state. getNextEpisodeKeys gathers
 * every follow-on key named by the object's actions.
 */
using System.Collections.Generic;
using Game.Auxiliary;

namespace Data.GameObjects
{
  public class GOLevelSoldier
  {
    public string id;
    public int level;

    /// <summary>
    /// Leaves id null and level 0.
    /// </summary>
    public GOLevelSoldier()
    {
    }

    public GOLevelSoldier(string id, int level)
    {
      this.id = id;
      this.level = level;
    }
  }

  public class GOLevelObjectAction
  {
    public List<string> next;
    public RecompenseHelper rewards;
  }

  public class GOLevelObject
  {
    public string id;
    public string type;
    public string submission_id;
    public Dictionary<string, GOLevelObjectAction> actions;
    public List<GOLevelSoldier> troop;

    public bool enabled;
    public bool finished;

    public int level;
    public int max_level;
    public string battle_arena;
    public string vip_multiplier_type;
    public int battle_difficulty;

    public string player_avatar;
    public string player_name;
  }

  public class GOLevelObjectState
  {
    public List<GOMissionHero> enemy;
    public int level;
  }

  public class LevelObjectWrapper
  {
    public string id;
    public LevelObjectWrapper.State state;
    public GOLevelObject levelObjectTemplate;
    public GOLevelObjectState levelObject;

    public enum State
    {
      Locked,
      Active,
      Finished,
      Unknown,
    }
  }

  public static class GOLevelObjectExtensions
  {
    /// <summary>
    /// Concatenates each action's next list in dictionary enumeration order and keeps duplicates. A
    /// null actions map gives an empty list, and a null next list is skipped. For example, actions
    /// {win: [e2, e3], lose: null} give [e2, e3].
    /// </summary>
    public static IList<string> getNextEpisodeKeys(this GOLevelObject episode)
    {
      var res = new List<string>();
      if (episode.actions == null) return res;

      foreach (var action in episode.actions)
      {
        var nextActions = action.Value.next;
        if (nextActions == null) continue;
        res.AddRange(nextActions);
      }
      return res;
    }
  }
}
