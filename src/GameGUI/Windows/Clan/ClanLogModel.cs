/*
 * Builds the clan log that the GUI shows from the log list held in the player state. loadClanLog
 * runs first: it asks for the user profiles and rival clans that the entries refer to.
 * getMyClanLog then reads users_info and clans_info to fill in each entry, so anything that has
 * not loaded yet comes out null. A clan.state update only raises onClanLogUpdate, and the
 * listeners decide when to rebuild.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Common;
using Data;
using Data.GameObjects;
using Data.GameObjects.Clan;
using Data.Server.Clan;
using Core;
using Platform;
using Game;
using Server;
using GameGUI.Windows.Clan;


namespace GameGUI.Windows.Clan
{
	public class ClanLogModelReg : IServiceInitializer
	{
		public void registerServices(IIoC ioc)
		{
			ioc.register<IClanLogModel, ClanLogModel>();
		}
	}

	public class ClanLogModel : ServerModel, IClanLogModel
	{
		private ILog _log;
		private readonly IPlayerState _playerState;
		private readonly IEventDispatcher _eventDispatcher;
		private readonly IClanModel _clanModel;
		private readonly IPlatformStuff _platform;
		private readonly ILocalization _localization;

		public ClanLogModel(ILog log, IServer server, IPlayerState playerState, IEventDispatcher eventDispatcher, ILocalization localization, IPlatformStuff platform, IClanModel clanModel) :
			base(log, server, false)
		{
			_log = log;
			_playerState = playerState;
			_eventDispatcher = eventDispatcher;
			_platform = platform;
			_localization = localization;
			_clanModel = clanModel;
		}

		#region public methods

		public event Action<List<GOClanLog>> onClanLogReceived;
		public event Action onClanLogUpdate;
		public event Action onUsersInfoLoad;

		/// <summary>
		/// The payload is ignored; this handler only signals that the log may have changed.
		/// </summary>
		[UserStateHandler("clan.state")]
		public void clanLogUpdate(Dictionary<string, object> serverEvent)
		{
			if (onClanLogUpdate != null)
				onClanLogUpdate();
		}

		public void loadUserInfo(List<string> user_id)
		{
			server.sendMessage(new SMLoadUserInfo(user_id));
		}

		public void loadClanLog()
		{

			List<ClanLog> myClanLog = _playerState.state.clan.state.log;
			List<string> clanIds = new List<string>();
			List<string> userIds = new List<string>();
			if (myClanLog.Any())
			{
				foreach (ClanLog item in myClanLog)
				{
					// User ids are gathered for every entry that has data, except boss and none
					// entries. War-finish entries also add their rival clan id, so the enemy clan
					// can be looked up later.
					if (item.type != ClanLogType.boss && item.type != ClanLogType.none && item.data != null)
					{
						userIds.Add(item.data.user_id.ToString());
					}
					if (item.type == ClanLogType.war_finish)
					{
						clanIds.Add(item.data.rival_clan.ToString());
					}
				}
			}

			// Distinct requests each user only once. The event's current delegate is passed as the
			// callback at this moment, so handlers must subscribe to onUsersInfoLoad before this
			// call.
			TheGame.ioc.getClass<IUsersLibrary>().getUsers(userIds.Distinct().ToArray(), onUsersInfoLoad);
			_clanModel.loadEmptyClans(clanIds);
		}

		public List<GOClanLog> getMyClanLog()
		{
			List<ClanLog> myClanLog = _playerState.state.clan.state.log;
			List<GOClanLog> clanLog = new List<GOClanLog>();

			// The list is built in reverse of the stored order; for example, stored [A, B, C]
			// gives [C, B, A].
			for (int i = myClanLog.Count - 1; i >= 0; i--)
			{
				GOClanLog logItem = new GOClanLog()
				{
					type = myClanLog[i].type,
					created_at = myClanLog[i].created_at
				};

				// Membership entries carry a user and a rank. The user is null until its profile
				// is present in users_info.
				if (myClanLog[i].type == ClanLogType.join ||
					myClanLog[i].type == ClanLogType.kick ||
					myClanLog[i].type == ClanLogType.leave ||
					myClanLog[i].type == ClanLogType.promote ||
					myClanLog[i].type == ClanLogType.reduce)
				{
					logItem.memberInfo = new GOClanMember()
					{
						user = getClanUserInfo(myClanLog[i].data.user_id.ToString()),
						memberInfo = new GOClanMemberInfo()
						{
							rank = myClanLog[i].data.rank
						}
					};
				}
				else
				{
					// Boss entries use the boss title key and all other types use the event title
					// key. Only boss and none entries are localized, though; the other
					// non-membership types get rating and stash fields but no eventName.
					string key = myClanLog[i].type == ClanLogType.boss
						? "dialog/boss/title/{0}"
                        : "dialog/event/{0}/title";
                
					if (myClanLog[i].type == ClanLogType.boss || myClanLog[i].type == ClanLogType.none)
					{
						_localization.tryLocalize(string.Format(key, myClanLog[i].data.event_ident), out logItem.eventName);
					}
					logItem.clanRating = myClanLog[i].data.rating;
					logItem.rating_change = myClanLog[i].data.rating_change;
					logItem.range = myClanLog[i].data.range;
					logItem.stash = myClanLog[i].data.stash;
					logItem.stash_change = myClanLog[i].data.stash_change;
				}

				// The enemy clan is attached only if it is already in clans_info. A victory value
				// of 1 marks a win.
				if (myClanLog[i].type == ClanLogType.war_finish && _playerState.state.clans_info.ContainsKey(myClanLog[i].data.rival_clan.ToString()))
				{
					logItem.enemyClan = _playerState.state.clans_info[myClanLog[i].data.rival_clan.ToString()];
					logItem.isVictory = myClanLog[i].data.victory == 1;
				}

				// Entries with the same created_at and type are merged, and the first one kept is
				// the later stored entry. For example, two joins at the same timestamp show as one
				// row even if the users differ.
				if (!clanLog.Any(x => x.created_at == logItem.created_at && x.type == logItem.type))
				{
					clanLog.Add(logItem);
				}
			}
			return clanLog;
		}


		#endregion

		/// <summary>
		/// Returns null while the user's profile has not been loaded into users_info.
		/// </summary>
		private GOClanUserInfo getClanUserInfo(string userId)
		{
			GOUserInfo userInfo = _playerState.state.users_info.ContainsKey(userId) ? _playerState.state.users_info[userId] : null;

			if (userInfo == null)
			{
				return null;
			}
			else
			{
				return new GOClanUserInfo
				{
					userInfo = userInfo,
					userId = userId
				};
			}
		}
	}
}
