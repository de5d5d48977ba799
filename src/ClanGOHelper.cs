using System;
using System.Linq;
using System.Collections.Generic;
using Common;
using Core;
using Data;
using Platform;
using Game;
using Server;
using Data.GameObjects;
using Data.GameObjects.Clan;
using Data.GameObjects.League;
using GameGUI.Windows.Clan;
using Game.Auxiliary;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Static queries over the current player state resolved from the global container on every call,
/// so results are always live and never cached, except the clan settings.
/// </summary>
public static class ClanGOHelper
{
	#region ClanSettings

	private static ClanSettings _clanSettings;

	public static ClanSettings.ClanData playerClanData
	{
		get
		{
			// Created once on first access and kept for the life of the app domain.
			if (_clanSettings == null)
			{
				_clanSettings = IoCUtility.instantiateWithDependencies<ClanSettings>(TheGame.ioc);
			}
			return _clanSettings.clanData;
		}
	}

	#endregion

	/// <summary>
	/// Maximum characters of a clan name kept in a tag before it is cut.
	/// </summary>
	private const int MaxNameLength = 5;
	/// <summary>
	/// Only one first assistant is allowed per clan.
	/// </summary>
	private const int FirstAssistantLimit = 1;

	/// <summary>
	/// Проверяет состоит ли игрок в любом клане 
	/// </summary>
	public static bool isPlayerInClan
	{
		get 
		{
			var playerState = TheGame.ioc.getClass<IPlayerState>();
			if (string.IsNullOrEmpty(playerState.state.clan.id))
				return false;

			return true;
		}
	}

	/// <summary>
	/// Проверяет состоит ли игрок в определенном клане 
	/// </summary>
	public static bool isPlayerInClanById(string clanId)
	{
		if (isPlayerInClan)
		{
			var playerState = TheGame.ioc.getClass<IPlayerState>();
			return playerState.state.clan.id == clanId;
		}
		return false;
	}

	/// <summary>
	/// Возвращает имя клана, в котором состоит игрок (если не вступил ни в какой, то пустую строку)
	/// </summary>
	public static string playerClanName
	{
		get
		{
			if (isPlayerInClan)
			{
				var playerState = TheGame.ioc.getClass<IPlayerState>();
				return playerState.state.clan.info.name;
			}
			else
			{
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// Проверяет состоит ли в клане максимально кличество офицеров
	/// </summary>
	public static bool isPlayerClanOfficerLimit
	{
		get
		{
			var playerState = TheGame.ioc.getClass<IPlayerState>();
			if (isPlayerInClan)
			{
				// True once officers reach or exceed the configured limit, e.g. limit 3 with 3
				// officers gives true.
				return playerClanData.settings.officiers_limit <=
				       playerState.state.clan.members.Count(x => x.Value.rank == ClanMemberRank.clan_officer);
			}
			else
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Проверяет состоит ли в клане максимально кличество заместителей
	/// </summary>
	public static bool isPlayerClanFirstAssistantLimit
	{
		get
		{
			var playerState = TheGame.ioc.getClass<IPlayerState>();
			if (isPlayerInClan)
			{
				return FirstAssistantLimit <= playerState.state.clan.members.Count(x => x.Value.rank == ClanMemberRank.clan_first_assistant);
			}
			else
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Возвращает количество людей конкретного звания в клане (если не входит ни в какой, то пустой словарь)
	/// </summary>
	public static Dictionary<ClanMemberRank, int> playerClanCount
	{
		get
		{
			// Always contains all four ranks when the player is in a clan, even with zero counts,
			// and no keys otherwise.
			Dictionary<ClanMemberRank, int> rankedCount = new Dictionary<ClanMemberRank, int>();

			var playerState = TheGame.ioc.getClass<IPlayerState>();
			if (isPlayerInClan)
			{
				Dictionary<string, GOClanMemberInfo> membersInfo = playerState.state.clan.members;

				rankedCount.Add(ClanMemberRank.clan_leader, membersInfo.Count(x => x.Value.rank == ClanMemberRank.clan_leader));
				rankedCount.Add(ClanMemberRank.clan_first_assistant, membersInfo.Count(x => x.Value.rank == ClanMemberRank.clan_first_assistant));
				rankedCount.Add(ClanMemberRank.clan_officer, membersInfo.Count(x => x.Value.rank == ClanMemberRank.clan_officer));
				rankedCount.Add(ClanMemberRank.clan_member, membersInfo.Count(x => x.Value.rank == ClanMemberRank.clan_member));
			}
			return rankedCount;
		}

	}

	/// <summary>
	/// Возвращает количество онлайн-игроков в клане
	/// </summary>
	public static int onlineUsersCount
	{
		get
		{
			int count = 0;
			if (isPlayerInClan)
			{
				IPlayerState ps = TheGame.ioc.getClass<IPlayerState>();
			
				// A user counts only if online and also a key in the clan member map; users_info
				// may hold players from other clans.
				var onlineInClan = ps.state.users_info.Where(x => x.Value != null && x.Value.status == ProfileStatus.online).ToList();
			
				foreach (var item in onlineInClan)
				{
					if (ps.state.clan.members.ContainsKey(item.Key))
					{
						count++;
					}
				}
			}
			return count;
		}	
	}

	/// <summary>
	/// Флаг ведется ли в данный момент какая-либо война, с кем бы то ни было
	/// </summary>
	public static bool isClanInWar
	{
		get
		{
			var playerState = TheGame.ioc.getClass<IPlayerState>();
			var clanInfo = playerState.state.clan;
			if (clanInfo != null && clanInfo.wars != null)
			{
				foreach (var item in clanInfo.wars)
				{
					// Both searching for an opponent and fighting count as being at war; other
					// statuses do not.
					if (item.Value.status == ClanWarStatus.search ||
						item.Value.status == ClanWarStatus.battle)
					{
						return true;
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Возвращает должность игрока в клане
	/// </summary>
	public static ClanMemberRank getUserClanRole(string clanId)
	{
		var playerState = TheGame.ioc.getClass<IPlayerState>();

		// Returns none both for a different clan id and when the player is missing from the member
		// list.
		if (playerState.state.clan.id == clanId && playerState.state.clan.members.ContainsKey(playerState.id))
		{
			return playerState.state.clan.members[playerState.id].rank;
		}

		return ClanMemberRank.none;
	}

	/// <summary>
	/// Возвращает кол-во участников онлайн по переданному списку
	/// </summary>
	public static int getOnlineUsersCountByMembers(List<string> members)
	{
		int count = 0;

		var playerState = TheGame.ioc.getClass<IPlayerState>();
		var onlineInClan = playerState.state.users_info.Where(x => x.Value != null && x.Value.status == ProfileStatus.online).ToList();

		foreach (var item in onlineInClan)
		{
			if (members.Contains(item.Key))
			{
				count++;
			}
		}
		return count;
	}

	public static DateTime getCurrentStashTime()
	{
		var serverTime = TheGame.ioc.getClass<IServerTime>();
        // Server time shifted by the server offset, so stash schedule entries are compared in the
        // server's local clock.
        DateTime localTime = Common.Utils.unixTimeStampToDateTime(Common.Utils.dateTimeToUnixTimeStamp(serverTime.now) + serverTime.serverOffset);
        List<DateTime> stashTimes = new List<DateTime>();
		for (int i = 0; i < playerClanData.stash.time.Count; i++)
		{
			string item = playerClanData.stash.time[i];
			// Each configured time is parsed relative to now; only moments strictly in the future
			// are kept.
			DateTime removeDate = Common.Utils.unixTimeStampToDateTime(DateTimeHelper.parse(item, localTime));
			TimeSpan timeToRemove = removeDate - localTime;
			if (timeToRemove.TotalSeconds > 0)
			{
				stashTimes.Add(removeDate);
			}
		}
		stashTimes.Sort();
		// With no future time FirstOrDefault yields DateTime.MinValue, which is the "nothing
		// found" marker here.
		DateTime result = stashTimes.FirstOrDefault();
		if (result == DateTime.MinValue)
		{
			Debug.LogWarning("Can't find time in Stash!!!");
			// Fallback so timers still show a value: three days from now.
			return localTime.AddDays(3);
		}

		return result;
	}

	public static long getCurrentStashTimer()
	{
		var serverTime = TheGame.ioc.getClass<IServerTime>();
        DateTime localTime = Common.Utils.unixTimeStampToDateTime(Common.Utils.dateTimeToUnixTimeStamp(serverTime.now) + serverTime.serverOffset);
        // Seconds until the next stash time, e.g. 90 when it falls 1.5 minutes after now; uses the
        // same offset clock as getCurrentStashTime.
        long result = (long)(getCurrentStashTime() - localTime).TotalSeconds;
		return result;
	}

	public static string getUserClanName(string userId)
	{
		var playerState = TheGame.ioc.getClass<IPlayerState>();
		// The player's own clan name comes from the clan state, others from users_info; unknown
		// users or users without a clan give an empty string.
		if (userId == playerState.id)
		{
			return playerState.state.clan.info.name;
		}
		if (playerState.state.users_info.ContainsKey(userId))
		{
			GOUserInfo itemUserInfo = playerState.state.users_info[userId];
			if (itemUserInfo.clan != null)
			{
				return itemUserInfo.clan.name;
			}
		}
		return string.Empty;
	}

	#region PlayerRightsHelper

	/// <summary>
	/// Rank-based permission checks for the current player; without a clan the rank is none and
	/// every check returns false.
	/// </summary>
	public static class PlayerRights
	{
		/// <summary>
		/// Узнать звание игрока в клане
		/// </summary>
		private static ClanMemberRank getPlayerRank
		{
			get
			{
				ClanMemberRank rank = ClanMemberRank.none;
				if (isPlayerInClan)
				{
					var playerState = TheGame.ioc.getClass<IPlayerState>();
					foreach (var item in playerState.state.clan.members)
					{
						if (item.Key == playerState.id)
						{
							rank = item.Value.rank;
							break;
						}
					}
				}
				return rank;
			}
		}

		/// <summary>
		/// Можно ли ВЫКИНУТЬ всех кроме лидера
		/// </summary>
		public static bool canRemoveAllButTheLeader
		{
			get
			{
				ClanMemberRank rank = getPlayerRank;
				return rank == ClanMemberRank.clan_leader || rank == ClanMemberRank.clan_first_assistant;
			}
		}

		/// <summary>
		/// Можно ли ИЗМЕНЯТЬ настройки клана
		/// </summary>
		public static bool canChangeClanSettings
		{
			get
			{
				return getPlayerRank == ClanMemberRank.clan_leader;
			}
		}

		/// <summary>
		/// Можно ли пополнять казну
		/// </summary>
		public static bool canChangeStash
		{
			get
			{
				return getPlayerRank == ClanMemberRank.clan_leader;
			}
		}

		/// <summary>
		/// Можно ли ПРОДВИГАТЬ до ОФИЦЕРА
		/// </summary>
		public static bool canPromoteToOfficer
		{
			get
			{
				ClanMemberRank rank = getPlayerRank;
				return rank == ClanMemberRank.clan_leader || rank == ClanMemberRank.clan_first_assistant;
			}
		}

		/// <summary>
		/// Можно ли ПРОДВИГАТЬ до ЗАМЕСТИТЕЯ
		/// </summary>
		public static bool canPromoteToAssistant
		{
			get
			{
				return getPlayerRank == ClanMemberRank.clan_leader;
			}
		}

		/// <summary>
		/// Можно ли ПРОДВИГАТЬ до ЛИДЕРА
		/// </summary>
		public static bool canPromoteToLeader
		{
			get
			{
				return getPlayerRank == ClanMemberRank.clan_leader;
			}
		}
		
		/// <summary>
		/// Можно ли СНИЖАТЬ звание до ОФИЦЕРА
		/// </summary>
		public static bool canReduceToOfficer
		{
			get
			{
				return getPlayerRank == ClanMemberRank.clan_leader;
			}
		}

		/// <summary>
		/// Можно ли СНИЖАТЬ звание до ЮЗЕРА
		/// </summary>
		public static bool canReduceToMember
		{
			get
			{
				var rank = getPlayerRank;
				return rank == ClanMemberRank.clan_leader || rank == ClanMemberRank.clan_first_assistant;
			}
		}

		/// <summary>
		/// Можно ли УДАЛИТЬ клан
		/// </summary>
		public static bool canRemoveClan
		{
			get
			{
				return getPlayerRank == ClanMemberRank.clan_leader;
			}
		}

		/// <summary>
		/// Можно ли ПРИГЛАШАТЬ в клан
		/// </summary>
		public static bool canInviteToClan
		{
			get
			{
				ClanMemberRank rank = getPlayerRank;
				return rank == ClanMemberRank.clan_leader || rank == ClanMemberRank.clan_first_assistant || rank == ClanMemberRank.clan_officer;
			}
		}

		/// <summary>
		/// Можно ли ОДОБРЯТЬ заявки
		/// </summary>
		public static bool canApplyRequest
		{
			get
			{
				ClanMemberRank rank = getPlayerRank;
				return rank == ClanMemberRank.clan_leader || rank == ClanMemberRank.clan_first_assistant || rank == ClanMemberRank.clan_officer;
			}
		}

		/// <summary>
		/// Можно ли ЗАПУСКАТЬ босса
		/// </summary>
		public static bool canStartBoss
		{
			get
			{
				ClanMemberRank rank = getPlayerRank;
				return rank == ClanMemberRank.clan_leader || rank == ClanMemberRank.clan_first_assistant;
			}	
		}

		/// <summary>
		/// Можно ли ЗАПУСКАТЬ войну
		/// </summary>
		public static bool canStartWar
		{
			get
			{
				ClanMemberRank rank = getPlayerRank;
				return rank == ClanMemberRank.clan_leader || rank == ClanMemberRank.clan_first_assistant;
			}
		}
	}

	#endregion

	/// <summary>
	/// Возвращает данные о лиге игрока
	/// </summary>
	public static LeagueRibbonInfo getMyLeagueInfo()
	{
		ILeagueModel leagueModel = TheGame.ioc.getClass<ILeagueModel>();
		return getLeagueInfo(leagueModel.myLeague);
	}

	/// <summary>
	/// Возвращает данные о лиге по ID
	/// </summary>
	public static LeagueRibbonInfo getLeagueInfo(string league)
	{
		ILeagueModel leagueModel = TheGame.ioc.getClass<ILeagueModel>();
		// The league order is built lazily on first need.
		if (leagueModel.leagueOrder == null)
		{
			leagueModel.calculateLeagueOrder(false);
		}
		if (leagueModel.leagueOrder != null && leagueModel.leagueOrder.Any(x => x.id == league))
		{
			// Returns the first league with this id; null if the order could not be built or has
			// no such id.
			return leagueModel.leagueOrder.First(x => x.id == league);
		}

		return null;
	}

	/// <summary>
	/// Возвращает тэг с именем клана
	/// </summary>
	public static string getTagClanName(string name)
	{
		string tag = string.Empty;
		string clanName = string.Empty;

        // Names up to five characters are used as is; longer ones are cut to five plus "...", e.g.
        // "Wolfpack" gives "[Wolfp...]".
        if (name.Length <= MaxNameLength)
        {
			clanName = name;
        }
		else
        {
			clanName = name.Remove(MaxNameLength) + "...";
        }

		tag = string.Format("[{0}]", clanName);

		return tag;
	}
}
