/*
 * Defines clan data: the GOClan record with its info, store, members, requests, invites, events,
 * wars, cooldowns, request limits, log state and stash. It also defines combined objects such as
 * GOClanMember, GOClanRequest and GOClanLog, which pair user info with clan details. The only
 * logic is the tooltip keys for InviteReason, GOClanMeta's conversion from GOClanInfo, and two id
 * getters. The conversion also reads the player's clan data through ClanGOHelper, so that data
 * must be loaded before it runs.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;
using Data.GameObjects.League;

namespace Data.GameObjects.Clan
{
    #region Enums

    public static class InviteReasonExtentions
    {
        /// <summary>
        /// Maps four InviteReason values to fixed tooltip keys. Any other reason falls back to its
        /// enum member name, so adding a case here changes the key callers receive.
        /// </summary>
        public static string getToolTipKey(this InviteReason reason)
        {
            switch (reason)
            {
                case InviteReason.clanFull:
                    return "invite_unable_full_clan";
                case InviteReason.alreadyInvited:
                    return "invite_unable_already_invite";
                case InviteReason.clanInWar:
                    return "clan_in_war";
                case InviteReason.youngUser:
                    return "invite_unable_young_user";
                default:
                    return reason.ToString();
            }
        }
    }
    #endregion

    #region Meta

    /// <summary>
    /// Flat clan summary, built field by field or from a GOClanInfo. The conversion does not set
    /// position, joinState, clanWarState, curentCooldown, targetName, war or cooldowns, so these
    /// keep their defaults.
    /// </summary>
    public class GOClanMeta
    {
        public int position;
        public int id;
        public string avatar;
        public ClanType type;
        public int user_count;
        public string name;
        public int score;
        public int stash;
        public int min_rating;
        public int min_power;
        public string region;
        public string league;
        public int memberMaxSize;
        public bool isPlayerClan;
        public JoinReason joinState;
        public ClanWarState clanWarState;
        public long curentCooldown;
        public bool clanInfo_on_war;
        public string targetName;

        public WarData war;
        public Dictionary<string, CooldownData> cooldowns = new Dictionary<string, CooldownData>();

        public GOClanMeta()
        {

        }

        /// <summary>
        /// Throws if id is not numeric; a missing min_power falls back to 0.
        /// </summary>
        public GOClanMeta(GOClanInfo clanInfo)
        {
            // Reads id, not real_id, so clanInfo.id must hold the number itself; a null id throws
            // ArgumentNullException.
            id = int.Parse(clanInfo.id);
            avatar = clanInfo.avatar;
            type = clanInfo.type;
            user_count = clanInfo.size;
            name = clanInfo.name;
            score = clanInfo.score;
            min_rating = clanInfo.min_rating;
            min_power = clanInfo.min_power.GetValueOrDefault();
            region = clanInfo.region;
            // The cap comes from the player's own clan settings in ClanGOHelper, not from
            // clanInfo, so every clan converted at the same moment gets the same memberMaxSize.
            memberMaxSize = ClanGOHelper.playerClanData.settings.size;
            // The membership check uses the string id as received, before any parsing.
            isPlayerClan = ClanGOHelper.isPlayerInClanById(clanInfo.id);
            clanInfo_on_war = clanInfo.on_war;
            league = clanInfo.league;
            stash = clanInfo.stash;
        }
    }

    public class InviteInfo
    {
        public RequestStatus status;
    }

    public class RequestLogInfo
    {
        public string init_at;
        public RequestStatus status;
    }

    public class InviteLogs
    {
        List<InviteLogInfo> logInfo;
    }

    public class InviteLogInfo
    {
        public string user_id;
        public RequestStatus status;
        public string init_at;
    }

    #endregion

    #region GO
    /// <summary>
    /// Full clan record. Most collections are dictionaries keyed by string; candidates and
    /// invites_log are lists, and cooldowns maps keys to long values.
    /// </summary>
    public class GOClan
	{
		public string id;
		public GOInnerClanInfo info;
		public GOClanStore store;
		public Dictionary<string, GOClanMemberInfo> members;
        public Dictionary<string, GOClanRequestInfo> requests;
        public Dictionary<string, RequestData> requests_finalize;
        public List<string> candidates;
		public Dictionary<string, InviteInfo> invites;
        public List<InviteLogInfo> invites_log;
        public Dictionary<string, RequestLogInfo> join_request_history;
		public Dictionary<string, GOClanEvent> events;
		public Dictionary<string, GOClanEvent> events_finished;
		public Dictionary<string, GOClanWar> wars;
		public Dictionary<string, long> cooldowns;
		public RequestStorage requests_hero_storage;
		public ClanState state;
		public Stash stash;
    }

    /// <summary>
    /// A war between the clans named by attacker and defender; each side's user stats and the
    /// result are kept in data.
    /// </summary>
    public class GOClanWar
    {
        public string attacker;
        public string defender;
        public ClanWarStatus status;
        public GOClanWarData data;
        public string started_at;
        public string ended_at;
    }

    public class GOClanWarData
    {
        public GOClanWarSide attackers;
        public GOClanWarSide defenders;
        public GOClanWarResult result;
    }

    public class GOClanWarSide
    {
        public Dictionary<string, GOClanWarUser> users;
        public List<string> vector;
    }

    public class GOClanWarUser
    {
        public string rank;
        public int on_battle;
        public int is_attacker;
        public int battles;
        public int victory;
        public int live;
        /// <summary>
        /// Starts as the string "0" rather than null.
        /// </summary>
        public string target = "0";
    }

    public class GOClanWarResult
    {
        public string winner;
        public int rating_steal;
        public int stash_steal;
    }

    /// <summary>
    /// Clan fields shared by GOClanInfo and its subclass GOExtraClanInfo.
    /// </summary>
    public class GOInnerClanInfo
    {
        public string created_at;
        public string region;
        public string name;
        public ClanType type;
        public int min_rating;
        /// <summary>
        /// Nullable because the server can leave it out; GOClanMeta falls back to 0 when it is missing.
        /// </summary>
        public int? min_power;
        public string avatar;
        public int score;
        public int size;
        public int stash;
        public string league;
    }

    public class GOClanInfo : GOInnerClanInfo
    {
        public string id;
        public string clan_id;
        public bool on_war;
        /// <summary>
        /// Returns id when it is non-empty and clan_id otherwise: id "" with clan_id "17" gives
        /// "17". If both are empty or null, clan_id is returned as it is.
        /// </summary>
        public string real_id
        {
            get
            {
                return !string.IsNullOrEmpty(id) ? id : clan_id;
            }
        }
    }

    public class GOExtraClanInfo : GOClanInfo
    {
        public Dictionary<string, GOClanMemberInfo> members;
        public ClanActivities activities;
    }

    /// <summary>
    /// Every nested part is created by a field initializer, so a new ClanActivities has quest, boss
    /// and war parts with zero values and counters.
    /// </summary>
    public class ClanActivities
    {
        public Pie pie = new Pie();

        public class Pie
        {
            public Quest quest = new Quest();
            public Boss boss = new Boss();
            public War war = new War();
        }

        public class Quest
        {
            public float value;
            public Info info = new Info();

            public class Info
            {
                public int complete;
                public int failed;
            }
        }

        public class Boss
        {
            public float value;
            public Info info = new Info();

            public class Info
            {
                public int started;
                public int complete;
            }
        }

        public class War
        {
            public float value;
            public Info info = new Info();

            public class Info
            {
                public int attacks;
                public int attacks_win;
                public int defends;
                public int defends_win;
            }
        }
    }

    public class GOClanUserInfo
	{
		public string userId;
		public string avatar;
		public GOUserInfo userInfo;
	}

	public class GOClanMemberInfo
	{
		public ClanMemberRank rank;
	}

	public class GOClanRequestInfo
	{
		public string id;
		public RequestType type;
        public RequestData data;
        public int user_id;
        public long created_at;
        public string completed_at;
        public RequestStatus status;

        /// <summary>
        /// String form of the numeric user_id; an unset id gives "0".
        /// </summary>
        public string userId
        {
            get
            {
                return user_id.ToString();
            }
        }
    }

    public class RequestData
    {
        public int count;
        public string hero;
        public int goal;
        public Dictionary<string, int> info;
        public bool isShow;
    }

    public class GODonatorsInfo
    {
        public GOClanUserInfo user;
        public Sprite heroAvatar;
        public int heroCount;
    }

    public class GOClanMember
	{
		public GOClanUserInfo user;
		public GOClanMemberInfo memberInfo;
	}

	public class GOClanRequest
	{
        public bool isLock = false;
		public GOClanUserInfo user;
		public GOClanRequestInfo requestInfo;
	}

	public class GOClanCandidates
	{
		public GOClanUserInfo user;
	}

	/// <summary>
	/// Flattened log entry that combines a member, an enemy clan, and rating and stash figures.
	/// </summary>
	public class GOClanLog
	{
		public ClanLogType type;
		public GOClanMember memberInfo;
		public string eventName;
		public int clanRating;
		public int range;
		public int rating_change;
		public string created_at;
		public int stash;
		public int stash_change;
		public GOClanInfo enemyClan;
		public bool isVictory;
	}

	public class GOClanStore
	{
		public string started_at;
		public string ended_at;
		public List<ClanStoreProduct> products;
	}

	public class ClanStoreProduct 
	{
		public Game.Auxiliary.RecompenseHelper price;
		public Game.Auxiliary.RecompenseHelper item;
	}

	public class ClanEventUserData
	{
		public int diff;
		public int count;
	}

	public class ClanEventReward
	{
		public Game.Auxiliary.RecompenseHelper shared;
	}

	public class RequestStorage
	{
		public RequestLimit limit;
	}

	/// <summary>
	/// Both parts are initialized, so all and requests are non-null on a new RequestLimit; requests
	/// maps string keys to counts.
	/// </summary>
	public class RequestLimit
	{
		public AllRequestLimit all = new AllRequestLimit();
		public Dictionary<string, int> requests = new Dictionary<string, int>();
    }

    public class AllRequestLimit
    {
        public string expired_at;
        public int value;
    }

    public class GOClanEvent
	{
		public string id;
		public string ident;
		public int value;
		public ClanEventReward rewards;
		public ClanEventStatus status;
		public string started_at;
		public string ended_at;
		/// <summary>
		/// Maps string keys to per-entry diff and count values.
		/// </summary>
		public Dictionary<string, ClanEventUserData> data;
    }

    public class ClanState
    {
        public List<ClanLog> log = new List<ClanLog>();
    }

    public class ClanLog
    {
        public ClanLogType type;
        public ClanLogData data;
        public string created_at;
    }

    public class ClanLogData
    {
        public int rating_change;
        public int rating;
        public int range;
        public string event_ident;
        public int user_id;
        public ClanMemberRank rank;
        public int stash_change;
        public int stash;
        public int rival_clan;
        public int victory;
    }

    /// <summary>
    /// A stash value with settings that map string keys to float salary amounts, plus a salary
    /// reward.
    /// </summary>
    public class Stash
    {
        public int value;
        public StashSettings settings;
        public Game.Auxiliary.RecompenseHelper salary;
    }

    public class StashSettings
    {
        public Dictionary<string,float> salary;
    }
    #endregion
}
