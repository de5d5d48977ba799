/*
 * Displays a clan war's status panel and a list of member standings. ClanWarStatPresenter fills
 * the list model and hands it over through setMembersModel.
 */
using Data;
using Data.GameObjects.Clan;
using GameGUI.ListView;
using GameGUI.Windows.Clan;
using UnityEngine;

namespace GameGUI.Windows
{
	public class ClanWarStatWindow : GUIDialog
	{
		private const string ShipsPointsLoc = "dialog/event/count/ships";

		[SerializeField]
		private ShipBattlePanel _battlePanel;

		[SerializeField]
		private ItemsListView _members;

		private string _playerId;

		private LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

		public string playerId
		{
			set
			{
				_playerId = value;
			}
		}

		public void setData(bool isPlayerAttacker, GOClanInfo friendClan, GOClanInfo foeClan, int timeLeft)
		{
			_battlePanel.updateData(isPlayerAttacker, friendClan, foeClan, timeLeft);
		}

		public void setCounts(int friendCount, int foeCount)
		{
			_battlePanel.updatePlayersCount(friendCount, foeCount);
		}

		public void setMembersModel(ListView.ItemsListViewModel<ClanWarMemberInfo> clanWarMembers)
		{
			_members.viewModel = clanWarMembers;
		}

		protected override void Awake()
		{
			base.Awake();
			// Binds each list row to a ClanWarMemberInfo. The row gets the viewer's player id, the
			// member's user data and clan side, its rank and points, the state enum's name such as
			// "in_battle", and the ships-points localization key.
			_members.onSetData = delegate(object data, GameObject obj)
			{
				ClanWarMemberInfo clanWarMemberInfo = data as ClanWarMemberInfo;
				ClanWarMemberItem component = obj.GetComponent<ClanWarMemberItem>();
				component.playerId = clanWarMemberInfo.playerId;
				component.setData(clanWarMemberInfo.userId, clanWarMemberInfo.user, clanWarMemberInfo.isOurClan);
				component.setWarData(clanWarMemberInfo.position, clanWarMemberInfo.points, clanWarMemberInfo.state.ToString(), ShipsPointsLoc);
				((Component)component).gameObject.SetActive(true);
			};
		}
	}
}
