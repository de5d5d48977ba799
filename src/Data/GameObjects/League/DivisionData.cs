/*
 * League standings: a message carries the league meta and divisions keyed by string. Each division
 * lists its league, a clan order and its clans. LeagueClan extends the inner clan info with
 * position, war, stash and rating and power figures.
 */
using System.Collections.Generic;
using Data.GameObjects.Clan;

namespace Data.GameObjects.League 
{
  public class DivisionMessage
  {
    public LeagueMeta meta = new LeagueMeta();
    public Dictionary<string, Division> divisions;
  }

  public class LeagueMeta
  {
    public Season season = new Season();
    public string current_max_league;
    public int current_max_league_count;
    public string division;
    public string league;
    /// <summary>
    /// Null until set, unlike season, which starts non-null.
    /// </summary>
    public Dictionary<string,int> leagues;
  }

  public class Season
  {
    public int id;
    public string name;
    public SeasonStatus status;
    public long started_at;
    public long ended_at;
  }

  public class Division
  {
    public List<int> order;
    public string league;
    public Dictionary<string, LeagueClan> clans;
  }

  public class LeagueClan : GOInnerClanInfo
  {
    public int id;
    public string server;
    public string created_at;
    public int position;
    public int user_count;

    public WarData war;
    public int stash;
    public int avg_power;
    public int avg_rating;
    public int sum_rating;
    public int sum_power;
    /// <summary>
    /// Starts empty, so lookups need no null check when no cooldowns are present.
    /// </summary>
    public Dictionary<string,CooldownData> cooldowns = new Dictionary<string, CooldownData>(); 
  }
}
