/*
 * Player profile shapes built as an inheritance chain. ProfileId carries the id, ProfileBase adds
 * status, name, rating and general stats, and ProfileWithMessage and ProfileDetailed extend it
 * with a message, or with level, clan, chat, ban, tech tree and PvE/PvP details. The nested
 * statistics types are created with their owner, so on a fresh profile a chain such as
 * general.pie.pve.info.win reads zero instead of meeting null.
 */
using System.Collections.Generic;
using Data.GameObjects.Clan;
using Data.GameObjects.Tournament;

namespace Data.GameObjects
{
  public class ProfileId
  {
    public long id;
  }

  public class ProfileBase : ProfileId
  {
    public ProfileStatus status;
    public bool locked;
    public bool search_locked;
    public string avatar;
    public string name;
    public int rating;
    public ProfileGeneral general = new ProfileGeneral();
  }

  public class ProfileWithMessage : ProfileBase
  {
    public string message;
  }

  public class ProfileDetailed : ProfileBase
  {
    public int level;
    /// <summary>
    /// defenders, private_chat, tech_tree and ban start null, unlike the other members here.
    /// </summary>
    public ProfileDefenders defenders;
    public GOClanInfo clan = new GOClanInfo();
    public ProfileChatInfo private_chat;
    public GOTechTree tech_tree;
    public ProfilePvE pve = new ProfilePvE();
    public ProfilePvP pvp = new ProfilePvP();
    public ProfileClan clan_info = new ProfileClan();
    public BanProfileInfo ban;
  }

  public class BanProfileInfo
  {
    public long expired_at;
    public bool is_permanent;
    public string reason;
  }

  public class ProfileChatInfo
  {
    public bool available;
    public string reason;
    public long expired_at;
  }

  public class ProfileGeneral
  {
    public class Pie
    {
      /// <summary>
      /// All four slices start as BattleItems with value 0 and zero win and lose counts.
      /// </summary>
      public BattleItem pvp_ship = new BattleItem();
      public BattleItem pve = new BattleItem();
      public BattleItem tour = new BattleItem();
      public BattleItem pvp_building = new BattleItem();
    }

    public class BattleItem
    {
      public float value;
      public BattleItemInfo info = new BattleItemInfo();
    }

    public class BattleItemInfo
    {
      public int win;
      public int lose;
    }

    public class ProfileHeroes
    {
      public float power;
      public TotalValue collected = new TotalValue();
    }

    public class ProfileActivity
    {
      public int hero_task_completed;
      public TotalValue achievements = new TotalValue();
    }

    public Pie pie = new Pie();
    public ProfileHeroes heroes = new ProfileHeroes();
    public ProfileActivity activity = new ProfileActivity();
  }

  public class ProfilePvE
  {
    public class Pie
    {
      public Encounters encounters = new Encounters();
      public Special special = new Special();
    }

    public class Encounters
    {
      public float value;
      public class Info
      {
        public int main;
        public int extra;
      }
      public Info info = new Info();
    }

    public class Special
    {
      public float value;
      public class Info
      {
        public int weekly;
      }
      public Info info = new Info();
    }

    public class MainProgress
    {
      /// <summary>
      /// Each entry pairs a region id with a progress value; MainProgress.value is held separately
      /// and is not computed from them here.
      /// </summary>
      public class Region
      {
        public string id;
        public float value;
      }

      public float value;
      public List<Region> regions = new List<Region>();
    }

    public Pie pie = new Pie();
    public MainProgress main_progress = new MainProgress();
  }
}
