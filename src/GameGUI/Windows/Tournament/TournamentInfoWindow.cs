/*
 * Shows one tournament: title, countdown, a players list sorted by place, the player's battle log,
 * and tabs for Players, Rewards and BattleLog. Awake sets the sort order and the info tooltip.
 * Start creates the tabs and binds the row callbacks of both lists. update then refills everything
 * from a TournamentWrapper. Battle-log rows look up their opponent in the users model, so update
 * replaces users before the log. Attack buttons in rows raise onAttack with that user's id.
 */
using System;
using System.Collections.Generic;
using Common;
using Data.GameObjects.Tournament;
using Game;
using Game.Auxiliary;
using Game.Requirements;
using Game.Store;
using GameGUI.Notification;
using GameGUI.Screens;
using GameGUI.ListView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Tournament
{
	public class TournamentInfoWindow : BulkyWindow, ITournamentInfoWindow
	{
		private const string LogTag = "TournamentInfoWindow";
		private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();
		private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
		private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();

		#region Monobehaviour

		[SerializeField]
		private Text _title;

		[SerializeField]
		private Button _tournamentTooltip;

		[SerializeField]
		private ItemsListView _users;

		[SerializeField]
		private ItemsListView _battleLog;

		[SerializeField]
		private Text _duration;

		[SerializeField]
		private Button _defendersButton;
        #endregion

        #region Models
		private TabPanel<Tab> _tabsPanel;
		private readonly ItemsListViewEventModel<UserWrapper> _usersModel = new ItemsListViewEventModel<UserWrapper>();
		private readonly ItemsListViewEventModel<TournamentBattleInfo> _battleLogModel = new ItemsListViewEventModel<TournamentBattleInfo>();
		#endregion

		#region Tooltip

		private Tooltip _tooltip;
		private Tooltip.Settings tooltipSettings;

		#endregion

		private UserWrapper _self;

		public event System.Action<string> onAttack;

		#region MonobehaviourInterface

		protected override void Awake ()
		{
			// Rows sort by ascending place, e.g. place 1 above place 2.
			_usersModel.sort ((UserWrapper user1, UserWrapper user2) => {
				return user1.place.CompareTo (user2.place);
			});

			base.Awake ();
			// The tooltip's injections are filled later by updateTimer with the hero-weight range.
			tooltipSettings = new Tooltip.Settings (_tournamentTooltip.gameObject, "tournament_info");

			_tournamentTooltip.onClick.RemoveAllListeners();
			_tournamentTooltip.onClick.AddListener (() => {
				// The tooltip panel is loaded on the first tap and reused after that.
				if (_tooltip == null)
					_tooltip = TheGame.ioc.getClass<IGUILoader> ().loadPanel<Tooltip> (_tournamentTooltip.transform);
				_tooltip.show (tooltipSettings);
			});
		}

		protected override void Start ()
		{
			base.Start ();

			_tabsPanel = TabPanel.createAfterDivider(gameObject)
				.init<Tab>();
			_tabsPanel.onSelected += changeVisibleInfo;
			_tabsPanel.currentTab = Tab.Players;

			// Each players row gets its data, the current tab's visibility and an attack callback
			// carrying its user id.
			_users.onSetData += (dataObj, go) => {
				var script = go.GetComponent<TournamentUser>();
				var data = (UserWrapper) dataObj;
				script.update(data);
				script.changeVisibleInfo(_tabsPanel.currentTab);
				script.onAttackButton = () => {
					onAttack(data.userId);
				};
			};
			_battleLog.onSetData += (dataObj, go) => {
				var script = go.GetComponent<TournamentBattle>();
				var data = (TournamentBattleInfo)dataObj;
				// The opponent comes from the users model by id; it may be null, and the row then
				// hides the right profile.
				script.update (data, _self, this._usersModel.getItem (user => user.userId == data.opponentId));
			};

			_users.viewModel = _usersModel;
			_battleLog.viewModel = _battleLogModel;
			this._duration.color = GUIConstant.ColorAttention;
			this._defendersButton.onClick.AddListener(() => guiManager.instance.openScreen<DefendersScreen>());
		}
		#endregion

		#region Update

		public void update(TournamentWrapper wrapper)
		{
			// _self is the first user flagged isSelf, or null if none is flagged.
			_self = wrapper.users.Find(user => user.isSelf);
			_title.text = localization.localized(wrapper.template.title_loc);
			updateTimer(wrapper);
			// Items are matched by userId when the model is replaced.
			_usersModel.replace(wrapper.users, (item1, item2) => item1.userId == item2.userId);
			updateBattleLog(wrapper.data.users);
		}

		private void changeVisibleInfo(Tab tab)
		{
			// The BattleLog tab shows only the log. Other tabs show the players list and tell each
			// row which tab to reflect.
			_battleLog.transform.parent.gameObject.SetActive(tab == Tab.BattleLog);
			_users.transform.parent.gameObject.SetActive(tab != Tab.BattleLog);
			if (tab != Tab.BattleLog)
			{
				foreach (var obj in _users.GetComponentsInChildren<TournamentUser>())
					obj.changeVisibleInfo(tab);
			}
			
			TryReady();
		}

		private void updateTimer(TournamentWrapper wrapper)
		{
			// The countdown runs only for Active, Available and PreliminaryEnd. Any other status
			// removes the timer and hides the label.
			if (wrapper.status == Data.GameObjects.Tournament.TournamentStatus.Active ||
				wrapper.status == Data.GameObjects.Tournament.TournamentStatus.Available ||
				wrapper.status == Data.GameObjects.Tournament.TournamentStatus.PreliminaryEnd)
			{
				_guiTimer.instance.createUpdateTimer(
					GUITimerSettings.fromStop(_duration, wrapper.timeEnd)
						.apply(span => string.Format(TheGame.ioc.getClass<Data.ILocalization>().localizedOrKey("dialog/pvp_building/progress"), TimeFormatter.formatTimeLong(span)))
				);
				_duration.gameObject.SetActive(true);
			}
			else
			{
				_guiTimer.instance.tryRemoveTimer(_duration);
				_duration.gameObject.SetActive(false);
			}

			string req;
			// Range text: null gives "", an upper bound of 0 gives "min+", e.g. [50,0] gives
			// "50+", and otherwise [50,80] gives "50 - 80".
			var weight = RequirementsHelper.totalHeroWeight(wrapper.template.requirements);
			if (weight == null)
				req = string.Empty;
			else if (weight[1] == 0)
				req = string.Format("{0}+", weight[0]);
			else
				req = string.Format("{0} - {1}", weight[0], weight[1]);

			tooltipSettings.injections = new object[] { req };
		}

		private void updateBattleLog(Dictionary<string, GOTournamentUser> users)
		{
			GOTournamentUser self;
			// The log comes from the entry under the player's id. If that entry is missing, the
			// log is emptied and an error is logged.
			if (users.TryGetValue(_playerState.instance.id, out self))
			{
				_battleLogModel.replace(TournamentBattleLogParser.battle_log_parsed(self.battle_log));
				_battleLogModel.refresh();
			}
			else
			{
				_battleLogModel.replace(null);
				_battleLogModel.refresh();
				_log.instance.LogError(LogTag, "couldn't find player log");
			}
		}
		#endregion

		public enum Tab
		{
			Players,
			Rewards,
			BattleLog,
		}
	}
}
