/*
 * Models the player's state, all gathered under GOPlayer: wealth, inventory, missions, heroes, PvP
 * buildings and ships, offers, quests, subscriptions and more. GOPlayerExtension adds checks built
 * on that state: whether any team hero is effective, whether a cost can be paid once the accruer's
 * pending total is subtracted, plus flag, storage and region lookups. Payment checks go through
 * minus, which subtracts per currency, and the two-argument canPay, which decides each currency.
 * canPayWithNotify and hasEffectiveHeroes also show a warning window when they fail.
 */
using System.Collections.Generic;
using Data.GameObjects.Clan;
using Data.GameObjects.Tournament;

namespace Data.GameObjects
{
  public class ServiceOptions
  {
    public long reboot_at;
    public Dictionary<string, object> stat_data;
  }

  public class GOPlayerMissions
  {
    public Dictionary<string, GOMission> active = new Dictionary<string, GOMission>();
    public Dictionary<string, int> finished = new Dictionary<string, int>();
  }

  public class GearData
  {
    public string item_id;
    public int tier;
    public int equipped;
  }

  public class PlayerWealth
  {
    public int premium;
    public int gold;
    public int vip_points;
    public int battle_points;
    public int autobattle_points;
    public int clan_points;
    public int tech_points;

    public override string ToString()
    {
      return string.Format("[PlayerWealth: premium={0}, gold={1}, vip_points={2}, battle_points={3}, autobattle_points={4}, clan_points={5}, tech_points={6}]", premium, gold, vip_points, battle_points, autobattle_points, clan_points, tech_points);
    }

    /// <summary>
    /// Treats null as a wealth of all zeros, so null == null and null == new PlayerWealth() are
    /// both true. Every one of the seven currency fields must match.
    /// </summary>
    public static bool operator ==(PlayerWealth one, PlayerWealth two)
    {
      one = one ?? new PlayerWealth();
      two = two ?? new PlayerWealth();

      return
        one.gold == two.gold &&
            one.premium == two.premium &&
            one.vip_points == two.vip_points &&
            one.battle_points == two.battle_points &&
            one.autobattle_points == two.autobattle_points &&
            one.clan_points == two.clan_points &&
            one.tech_points == two.tech_points;
    }

    public static bool operator !=(PlayerWealth one, PlayerWealth two)
    {
      return !(one == two);
    }
  }

  public class PlayerInventory
  {
    /// <summary>
    /// Nested map: an outer string key, then string keys to int values. It starts with no outer
    /// entries.
    /// </summary>
    public Dictionary<string, Dictionary<string, int>> by_type = new Dictionary<string, Dictionary<string, int>>();
  }

  public class PlayerPvp
  {
    public int rating;
  }

  public class Defenders
  {
    public List<PlayerHero> team;

    public class Stats
    {
      public class Rate
      {
        public int victory;
        public int battles;
      }

      /// <summary>
      /// Each Rate starts at 0 victories out of 0 battles.
      /// </summary>
      public Rate tour = new Rate();
      public Rate pvp_ships = new Rate();
      public Rate clan_wars = new Rate();
    }

    public Stats stats = new Stats();
    public string message;
  }

  public class PvPBuildingBattle
  {
    public int probability_attack;
  }

  public class PvPBuildingData : Common.IUpdateTimeHolder
  {
    /// <summary>
    /// Seconds remaining, taken from the server value minus the time elapsed since updatedOnClient.
    /// For example, time_left_until_reward 600 set 90 s ago gives 510. The value keeps falling
    /// below 0 once the deadline passes, and the int cast truncates partial seconds.
    /// </summary>
    public int timeTillRewardOwnerActual
    {
      get
      {
        return time_left_until_reward - (int)(System.DateTime.UtcNow - updatedOnClient).TotalSeconds;
      }
    }

    /// <summary>
    /// Compared against DateTime.UtcNow, so it must be stored as UTC or the countdown is off by the
    /// local offset.
    /// </summary>
    public System.DateTime updatedOnClient { get; set; }

    /// <summary>
    /// Must match the name of the time_left_until_reward field; keep the two in step if either is
    /// renamed.
    /// </summary>
    public string triggerFieldName { get { return "time_left_until_reward"; } }

    public List<List<object>> fortify_cost;

    public int fortify_level;
    public bool fortify_available;

    public int level;

    public bool locked;
    public bool closed;
    public int time_left_until_reward;
    public string message;

    /// <summary>
    /// owner, stats and troops start non-null, so a fresh instance can be read without null checks.
    /// </summary>
    public ProfileId owner = new ProfileId();

    public PvPBuildingStats stats = new PvPBuildingStats();
    public List<GOMissionHero> troops = new List<GOMissionHero>();
  }

  public class PvPBuildingStats
  {
    public int attacks;
    public int captures;
    public List<ProfileBase> top = new List<ProfileBase>();
  }

  public class PvPBuildingState
  {
    public List<List<object>> pending_rewards;
    public PvPBuildingData building_data;
    public PvPBuildingBattle battle;
  }

  public class PlayerPvPBuildings
  {
    public Dictionary<string, PvPBuildingState> by_id;
  }

  public class PvPShipsGroup
  {
    public Dictionary<string, PvPShip> active;
    public Dictionary<string, PvPShipComplete> completed;
    public string ident;
    public int size;
    public Game.Auxiliary.RecompenseHelper battle_rewards;
    public Game.Auxiliary.RecompenseHelper battle_price;
    public long start;
    public string started_at;
  }

  public class PvPShip
  {
    public int user_id;
    public string name;
    public string message;
    public List<GOMissionHero> team;
    public string region_id;

    public string shipId
    {
      // Builds pvp_ship_<region_id>_<user_id>; region r1 and user 42 give pvp_ship_r1_42. A null
      // region_id leaves that segment empty, giving pvp_ship__42.
      get { return string.Format("{0}_{1}_{2}", "pvp_ship", region_id, user_id); }
    }
  }

  public class PvPShipComplete
  {
    public string region_id;
  }

  public class PlayerStash
  {
    public Dictionary<string, Game.Auxiliary.RecompenseHelper> by_name;
  }

  public class PlayerOffers
  {
    public Dictionary<string, OfferData> current;
    public Dictionary<string, OfferData> on_coldown;
    public int action_id;
    public int group_id;
  }

  public class OfferData
  {
    public string id;
    public string ident;
    public string product_id;
    public Game.Auxiliary.RecompenseHelper rewards;
    public int duration;
    public long started_at;
    public OfferDataClient client;

    /// <summary>
    /// Derived, not stored: started_at 1000 with duration 3600 gives 4600, in whatever unit
    /// started_at uses.
    /// </summary>
    public long ends_at
    {
      get { return started_at + duration; }
    }
  }

  public class OfferDataClient
  {
    public string icon;
    public string picture;
    public int discount_rate;

    public string title_loc;
    public string description_loc;
  }

  public class RegionStates
  {
    public Dictionary<string, RegionState> opened;
  }

  public class Available
  {
    public Dictionary<string, object> available = new Dictionary<string, object>();
  }

  public class DailyReward
  {
    public long started_at;
    public bool active;
    public int duration;
  }

  public class Rating
  {
    public int player;
  }

  public class RegionState
  {
    public string id;
  }

  public class DirectMessage
  {
    public const string OpenStatus = "open";

    public string title;
    public string message;
    public string status;
    public long created_at;
    public List<List<object>> rewards;
  }

  public class GOSubscriptions
  {
    public Dictionary<string, GOSubscription> active;
  }

  public class GOSubscription
  {
    public Game.Auxiliary.RecompenseHelper rewards;
    public long expired_at;
    public long last_accure;

    /// <summary>
    /// Adds 86400 to last_accure; for example, last_accure 100000 gives 186400.
    /// </summary>
    public long nextAccure
    {
      get { return last_accure + 86400; }
    }
  }

  public class GOPlayers
  {
    public List<string> search = new List<string>();
  }


  public class GOPlayer
  {
    /// <summary>
    /// The members initialised here start empty. defenders, hero_tasks, regions, avatar,
    /// custom_messages, offers, clan, game_profile, users, tech_tree, subscriptions, daily_rewards,
    /// direct_messages and service_options start null and must be checked before use.
    /// </summary>
    public GOPlayerMissions missions = new GOPlayerMissions();
    public PlayerHeroes heroes = new PlayerHeroes();
    public Defenders defenders;
    public PlayerWealth wealth = new PlayerWealth();
    public PlayerInventory inventory = new PlayerInventory();
    public PlayerPvp pvp = new PlayerPvp();
    public PlayerPvPBuildings pvp_buildings = new PlayerPvPBuildings();
    public Dictionary<string, PvPShipsGroup> pvp_ships = new Dictionary<string, PvPShipsGroup>();
    public HeroTasks hero_tasks;
    public GOPlayerQuests quests = new GOPlayerQuests();
    public RegionStates regions;
    public Available avatar;
    public Available custom_messages;
    public PlayerOffers offers;
    public GOClan clan;

    public long exp;
    public int level;
    public string nickname;

    public Dictionary<string, object> flags = new Dictionary<string, object>();
    public Dictionary<string, float> counters = new Dictionary<string, float>();
    public Dictionary<string,string> storage = new Dictionary<string, string>();
    public Dictionary<string, ProfileBase> game_profile;
    public PlayerStash stash = new PlayerStash();
    public GOTournaments tournaments = new GOTournaments();
    public Rating rating = new Rating();

    public GOPlayers users;
    public List<string> tactics = new List<string>();
    public Dictionary<string, GOUserInfo> users_info = new Dictionary<string, GOUserInfo>();
    public Dictionary<string, GOClanInfo> clans_info = new Dictionary<string, GOClanInfo>();
    public GOTechTree tech_tree;
    public GOSubscriptions subscriptions;
    public Dictionary<string, DailyReward> daily_rewards;
    public Dictionary<string, DirectMessage> direct_messages;
    public ServiceOptions service_options;
  }
  
  public static class GOPlayerExtension
  {
    /// <summary>
    /// Looks up each id from heroes.team in heroes.by_id and stops at the first effective hero. An
    /// empty team, or one with no effective hero, returns false and shows the NoHeroes warning
    /// unless notifyPlayer is false. heroes and its team must be non-null.
    /// </summary>
    public static bool hasEffectiveHeroes(this GOPlayer player, bool notifyPlayer = true)
    {
      var anyEffective = false;

      var team = player.heroes.team;
      var all = player.heroes.by_id;

      for (var i = 0; i < team.Count; i++)
      {
        if (all[team[i]].isEffective())
        {
          anyEffective = true;
          break;
        }
      }

      if (!anyEffective && notifyPlayer)
      {
        GameGUI.Windows.SimpleWarningWindow.show(GameGUI.Windows.SimpleWarningWindow.ResourceType.NoHeroes);
      }

      return anyEffective;
    }
    
    public static bool canPay(this GOPlayer player, Game.Auxiliary.RecompenseHelper recompense)
    {
      // A null recompense, or one whose info reports empty, always passes and skips the accruer
      // lookup.
      if (recompense == null || Game.Auxiliary.RecompenseHelperInfo.getInfo(recompense).isEmpty) return true;
      // The accruer's pending total is subtracted first, so the check runs against wealth minus
      // pending amounts.
      var pending = TheGame.ioc.getClass<global::Server.Auxiliary.IRecompenseAccruer>(false).totalPending;
      var currentWealth = player.wealth.minus(pending);
      if (currentWealth == null) return false;

      // All seven currencies must pass; && stops at the first one that fails.
      var result = canPay(currentWealth.gold, recompense.gold) &&
                   canPay(currentWealth.premium, recompense.premium) &&
                   canPay(currentWealth.vip_points, recompense.vip_points) &&
                   canPay(currentWealth.clan_points, recompense.clan_points) &&
                   canPay(currentWealth.tech_points, recompense.tech_points) &&
                   canPay(currentWealth.battle_points, recompense.battle_points) &&
                   canPay(currentWealth.autobattle_points, recompense.autobattle_points);
      return result;
    }

    /// <summary>
    /// A currency passes when the balance covers the need, or when nothing is needed even though
    /// the balance is negative. For example, (10, 15) fails, (-5, 0) passes and (-5, 1) fails.
    /// </summary>
    static bool canPay(int enableCount, int needCount)
    {
      return enableCount >= needCount || (enableCount < 0 && needCount == 0);
    }

    public static bool clanCanPay(this GOPlayer player, int clanStashValue)
    {
      // Requires player.clan and its stash to be non-null.
      return canPay(player.clan.stash.value, clanStashValue);
    }
    
    public static bool canPayWithNotify(this GOPlayer player, Game.Auxiliary.RecompenseHelper recompense)
    {
      // Unlike canPay, this checks only gold, premium, vip_points and tech_points, in that order.
      // It stops at the first shortfall after showing that currency's warning. A null recompense
      // passes, but the empty-info shortcut is not used.
      if (recompense == null) return true;

      var pending = TheGame.ioc.getClass<global::Server.Auxiliary.IRecompenseAccruer>(false).totalPending;
      var totalWealth = player.wealth.minus(pending);

      if (!canPay(totalWealth.gold, recompense.gold))
      {
        GameGUI.Windows.SimpleWarningWindow.show(GameGUI.Windows.SimpleWarningWindow.ResourceType.NoGold);
        return false;
      }

      if (!canPay(totalWealth.premium, recompense.premium))
      {
        GameGUI.Windows.SimpleWarningWindow.show(GameGUI.Windows.SimpleWarningWindow.ResourceType.NoPremium);
        return false;
      }

      if (!canPay(totalWealth.vip_points, recompense.vip_points))
      {
        GameGUI.Windows.SimpleWarningWindow.show(GameGUI.Windows.SimpleWarningWindow.ResourceType.NoVIP);
        return false;
      }

      if (!canPay(totalWealth.tech_points, recompense.tech_points))
      {
        GameGUI.Windows.SimpleWarningWindow.show(GameGUI.Windows.SimpleWarningWindow.ResourceType.NoTechPoints);
        return false;
      }

      return true;
    }

    public static bool getGlobalFlag(this GOPlayer player, Game.Quest.GlobalFlags flag)
    {
      // Uses the enum member's name as the flags key.
      var flagName = flag.ToString();
      return getGlobalFlag(player, flagName);
    }

    public static bool getGlobalFlag(this GOPlayer player, string key)
    {
      if (player.flags.ContainsKey(key))
      {
        // Only a stored value of exactly 1 counts as set. The value must unbox as int or the cast
        // throws, and a missing key gives false.
        return (int)player.flags[key] == 1;
      }

      return false;
    }

    /// <summary>
    /// Returns true at the first key the predicate accepts. A null player or storage gives false
    /// without calling the predicate.
    /// </summary>
    public static bool storageKeyExists(this GOPlayer player, System.Func<string, bool> keyPredicate)
    {
      if (player != null && player.storage != null)
      {
        foreach (var kv in player.storage)
        {
          if (keyPredicate(kv.Key))
          {
            return true;
          }
        }
      }

      return false;
    }

    public static bool storageKeyExists(this GOPlayer player, string key)
    {
      if (player != null && player.storage != null)
      {
        return player.storage.ContainsKey(key);
      }

      return false;
    }

    /// <summary>
    /// Gives null when the player, the storage or the key is missing.
    /// </summary>
    public static string storageValue(this GOPlayer player, string key)
    {
      string value = (storageKeyExists(player, key)) ? player.storage[key] : null;
      return value;
    }

    public static bool regionOpened(this RegionStates regions, string regionId)
    {
      // A null or empty id, or missing regions data, counts as not opened.
      if (string.IsNullOrEmpty(regionId) || regions == null || regions.opened == null) return false;
      return regions.opened.ContainsKey(regionId);
    }

    /// <summary>
    /// Returns a new object and leaves wealth unchanged. Each currency is subtracted with no floor,
    /// so gold 100 minus 130 gives -30; the two-argument canPay still accepts such a balance for a
    /// currency that costs nothing. A null wealth returns all zeros rather than subtracting. A null
    /// recompense counts as all zeros, giving a field-by-field copy.
    /// </summary>
    public static PlayerWealth minus(this PlayerWealth wealth, Game.Auxiliary.RecompenseHelper recompense)
    {
      if (wealth == null) return new PlayerWealth();

      recompense = recompense ?? new Game.Auxiliary.RecompenseHelper();
      var result = new PlayerWealth
      {
        gold = wealth.gold - recompense.gold,
        premium = wealth.premium - recompense.premium,
        vip_points = wealth.vip_points - recompense.vip_points,
        clan_points = wealth.clan_points - recompense.clan_points,
        tech_points = wealth.tech_points - recompense.tech_points,
        battle_points = wealth.battle_points - recompense.battle_points,
        autobattle_points = wealth.autobattle_points - recompense.autobattle_points,
      };

      return result;
    }
  }
}
