/*
 * Static definition of a mission: its level range, the episode keys it starts with, episode
 * definitions keyed by id, and level rewards.
 */
using System.Collections.Generic;
using Game.Auxiliary;

namespace Data.GameObjects
{
  public class GOMissionTemplate
  {
    public string id;
    public string type;
    public int level;
    public bool extra_encounter;
    public int max_level;
    public List<string> initial_episodes;
    public Dictionary<string, GOLevelObject> episodes;
    public string battle_arena;
    public string initial_quest;
    public RecompenseHelper level_rewards;
  }
}
