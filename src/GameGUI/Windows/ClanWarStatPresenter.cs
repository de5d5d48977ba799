/*
 * Gathers the clan war standings and opens the statistics window with them. init loads the window,
 * then update turns each player entry of the war model into a ClanWarMemberInfo, ranks the entries
 * and fills the list model. Only after that does the window receive the model, the player id, both
 * clans and the member counts.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Data.GameObjects;
using Data.GameObjects.Clan;
using Game;
using Game.Clan.ClanWar;
using GameGUI.ListView;
using GameGUI.Windows.Clan;

namespace GameGUI.Windows
{
	public class ClanWarMemberInfo
	{
		/// <summary>
		/// The numeric order matters: standings sort ascending on state, so among equal points
		/// members in battle come first, then alive members, then destroyed ones.
		/// </summary>
		public enum MemberState
		{
			in_battle = 0,
			alive = 1,
			destroyed = 2
		}

		public bool isOurClan;

		public string playerId;

		public string userId;

		public Data.GameObjects.GOUserInfo user;

		public int position;

		public int points;

		public MemberState state;
	}

	public class ClanWarStatPresenter
	{
		private readonly IEventDispatcher _eventDispatcher;

		private readonly ILocalization _localization;

		private readonly IGUIManager _guiManager;

		private readonly IClanModel _clanModel;

		private readonly IClanWarModel _clanWarModel;

		private readonly IPlayerState _playerState;

		private ClanWarStatWindow _view;

		private readonly ItemsListViewModel<ClanWarMemberInfo> _clanWarMembers = new ItemsListViewModel<ClanWarMemberInfo>();

		public ClanWarStatPresenter(IGUIManager guiManager, IClanWarModel clanWarModel, IPlayerState playerState)
		{
			_guiManager = guiManager;
			_clanWarModel = clanWarModel;
			_playerState = playerState;
		}

		public void init(bool isPlayerAttacker, GOClanInfo friendClan, GOClanInfo foeClan, int timeLeft, int friendCount, int foeCount)
		{
			_view = _guiManager.loadWindow<ClanWarStatWindow>();
			_view.onClosed += onClosing;
			update();
			_view.playerId = _playerState.id;
			_view.setData(isPlayerAttacker, friendClan, foeClan, timeLeft);
			_view.setMembersModel(_clanWarMembers);
			_view.setCounts(friendCount, foeCount);
			_view.show();
		}

		private void onClosing(IGUIView a)
		{
		}

		private void update()
		{
			Dictionary<string, GOClanWarUser> playersData = _clanWarModel.getPlayersData();
			List<ClanWarMemberInfo> list = new List<ClanWarMemberInfo>();
			foreach (KeyValuePair<string, GOClanWarUser> item in playersData)
			{
				// Each key in the war data must be present in users_info, or the lookup throws. A
				// member counts as ours when its clan's real_id equals the player's clan id. live
				// 0 means destroyed regardless of on_battle; otherwise on_battle 1 means in
				// battle.
				list.Add(new ClanWarMemberInfo
				{
					isOurClan = (_playerState.state.users_info[item.Key].clan.real_id == _playerState.state.clan.id),
					playerId = _playerState.id,
					userId = item.Key,
					user = _playerState.state.users_info[item.Key],
					points = item.Value.victory,
					state = ((item.Value.live == 0) ? ClanWarMemberInfo.MemberState.destroyed : ((item.Value.on_battle == 1) ? ClanWarMemberInfo.MemberState.in_battle : ClanWarMemberInfo.MemberState.alive))
				});
			}
			// Ranks by points descending, then state, then user id as the final tiebreak;
			// positions start at 1. E.g. A with 5 points alive, B with 5 in battle and C with 7
			// destroyed rank C 1, B 2, A 3.
			list = (from user in list
				orderby user.points descending, user.state, user.userId
				select user).ToList();
			for (int i = 0; i < list.Count; i++)
			{
				ClanWarMemberInfo clanWarMemberInfo = list[i];
				clanWarMemberInfo.position = i + 1;
				_clanWarMembers.add(clanWarMemberInfo);
			}
			// A plain list model shows what it holds from its refresh on.
			_clanWarMembers.refresh();
		}
	}
}
