/*
 * Quest progress for a player: quests in progress with per-node status and results, quests on
 * cooldown, completed quests and modifiers. Each map starts empty.
 */
using System.Collections.Generic;

namespace Data.GameObjects
{
  public class GOPlayerQuests
  {
    public Dictionary<string, GOPlayerQuest> current = new Dictionary<string, GOPlayerQuest>();
    public Dictionary<string, GOPlayerCooldownQuest> on_cooldown = new Dictionary<string, GOPlayerCooldownQuest>();
    public Dictionary<string, string> completed = new Dictionary<string, string>();
    public Dictionary<string, int> modifiers = new Dictionary<string, int>();
  }

  public class GOPlayerQuest
  {
    public QuestStatus status;
    public Dictionary<string, GOPlayerQuestNode> nodes;
    public long start_quest;
  }

  public class GOPlayerCooldownQuest
  {
    public long cooldown_at;
    public int cooldown_duration;

    /// <summary>
    /// End of the cooldown: cooldown_at 5000 with cooldown_duration 600 gives 5600. A duration of 0
    /// makes it equal cooldown_at.
    /// </summary>
    public long cooldown_end_at
    {
      get { return cooldown_at + cooldown_duration; }
    }
  }

  public class GOPlayerQuestNode
  {
    public QuestNodeStatus status;
    public string needs_client_actions;
    public Dictionary<string, GOPlayerNodeResult> results;
  }

  public class GOPlayerNodeResult
  {
    public bool complete;
    public int count;
  }
}
