/*
 * Drives the clan ladder window, with one tab of clans and one of players, through paged searches
 * against the clan model or the player search model. Each request subscribes a handler that
 * removes itself on first call. The reply increments the page counter and appends the rows to that
 * tab's LadderDataSource. Paging goes on when the window scrolls to the end, and only while the
 * last page came back full. The search window and the name field replace the shared filter set and
 * restart at page 1. Closing the window unhooks every subscription through shutdown.
 */
using Core;
using Data;
using Data.GameObjects;
using Data.GameObjects.Clan;
using GameGUI.Windows.Clan.Ladder;
using Game;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameGUI.Windows.Clan
{
	/// <summary>
	/// Filter set for one ladder query. A null numeric filter is sent as 0 and a country of "ALL"
	/// is sent as an empty string. available and without_clan_only hold the index picked on the
	/// search window's off/on toggles.
	/// </summary>
	public class SearchParameters
	{
		public string name;
		public string country;
		public int?	members_from;
		public int? points_from;
		public int available;
		public int?	power_from;
		public int?	raiting_from;
		public int without_clan_only;
	}

	public class ClanLadderPresenter
	{
		private const string LogTag = "ClanLadderPresenter";
		private const string LastLadderRegionFileName = "last_ladder_region";
		private const string PlayerStatusChangedEvent = "person_status_chan_change";
		/// <summary>
		/// A page with exactly this many entries means more may follow; any smaller count ends
		/// paging.
		/// </summary>
		private const int MaxElementsCount = 50;
		public class LastLadderRegion { public string region; }
		public enum Tabs { Clans, Players }

		private readonly ILog _log;
		private readonly IClanModel _clanModel;
		private readonly IPlayersSearchModel _playerSearchModel;
		private readonly IGUIManager _guiManager;
		private readonly IGameEffects _gameEffects;
		private readonly IEventDispatcher _eventDispatcher;
		private readonly IGameModel _gameModel;
		private readonly IPlayerState _playerState;

		private LadderDataSource<GOClanMeta> _ladderClansDataSource;
		private LadderDataSource<GOUserInfoWrapper> _ladderPlayersDataSource;

		private List<GOClanMeta> _clanList;
		private List<GOUserInfoWrapper> _playersList;

		private ClanLadderWindow _ladderWindow;
		private ClanSearchWindow _searchWindow;

		private SearchParameters _currentSearch;

		/// <summary>
		/// Next page to request. It starts at 1 and is incremented as each reply arrives, so it
		/// always points one past the last page loaded.
		/// </summary>
		private int  _currentSearchPage = 1;
		private bool _isShowWindow;
		/// <summary>
		/// Set while a request is pending. getBoard ignores every further request until receiveList
		/// clears it or a tab change resets it.
		/// </summary>
		private bool _searchInProgress;
		private bool _prevBoardNotComplete;

		public ClanLadderPresenter(ILog log, IClanModel clanModel, IGUIManager guiManager, IGameEffects gameEffects,
			IEventDispatcher eventDispatcher, IGameModel gameModel, IPlayersSearchModel playerSearchModel, IPlayerState playerState)
		{
			_log = log;
			_clanModel = clanModel;
			_guiManager = guiManager;
			_gameEffects = gameEffects;
			_eventDispatcher = eventDispatcher;
			_gameModel = gameModel;
			_playerSearchModel = playerSearchModel;
			_playerState = playerState;

			// Built before the window opens because updateLadder and the search window read its
			// fields.
			_currentSearch = getDefaultSearch();

			showClanLadder();
		}

		/// <summary>
		/// Wired to the window's onClosing. It removes the dispatcher, clan-model and
		/// pending-search handlers so the presenter stops reacting once the window is gone.
		/// </summary>
		public void shutdown(IGUIView view)
		{
			_eventDispatcher.removeEventListener(PlayerStatusChangedEvent, playerStatusUpdated);
			_clanModel.onClanInvitesUpdate -= onClanInvitesUpdate;
			_clanModel.onClanDestroed -= onClanDestroed;

			modelsDesubscribe();
		}

		/// <summary>
		/// Resets the paging flags, subscribes to status and clan events, and creates a fresh empty
		/// data source for each tab view before showing the window; it requests no page itself.
		/// </summary>
		private void showClanLadder()
		{
			_isShowWindow = false;
			_searchInProgress = false;

			_currentSearchPage = 1;
			_prevBoardNotComplete = false;

			_eventDispatcher.addEventListener(PlayerStatusChangedEvent, playerStatusUpdated);
			_clanModel.onClanInvitesUpdate += onClanInvitesUpdate;		// обновление "приглашен" для игроков
			_clanModel.onClanDestroed += onClanDestroed;

			_ladderWindow = _guiManager.loadWindow<ClanLadderWindow>();
			_ladderWindow.setEmptyLabel(false);
			_ladderWindow.onClosing += shutdown;
			_ladderWindow.onExtendedSearch += showSearch;
			_ladderWindow.onShow += ladderWindowShowed;
			_ladderWindow.onHide += (GUIDialog _) => {
				_isShowWindow = false;
			};
			_ladderWindow.onNameSearchChanged += updateNameSearch;
			_ladderWindow.onTabChangedEvent += onTabChangedEvent;

			_ladderClansDataSource = new LadderDataSource<GOClanMeta>();
			_ladderWindow.clanView.onClanJoin += jointToClan;
			_ladderWindow.clanView.onClanShowInfo += showClan;
			_ladderWindow.clanView.onGetNextElements += getNextBoard;
			_ladderWindow.clanView.setDataSource(_ladderClansDataSource);

			_ladderPlayersDataSource = new LadderDataSource<GOUserInfoWrapper>();
			_ladderWindow.playersView.onInvitePlayerClick += invitePlayer;
			_ladderWindow.playersView.onGetNextElements += getNextBoard;
			_ladderWindow.playersView.setDataSource(_ladderPlayersDataSource);

			_ladderWindow.show();
		}

		private void showSearch(Tabs tab)
		{
			_searchWindow = _guiManager.loadWindow<ClanSearchWindow>();
			List<string> flags = new List<string>(_clanModel.clanCountries);

			_searchWindow.init(tab);
			flags.Insert(0, "ALL");
			_searchWindow.setFlags(flags);
			_searchWindow.setDefaultValue(_currentSearch);
			_searchWindow.show();

			_searchWindow.onSearchParametersChange += applySearch;
		}

		private void ladderWindowShowed(GUIDialog dialog)
		{
			_isShowWindow = true;
		}

		/// <summary>
		/// Raised by either list when it scrolls to its end. It fetches the next page only after a
		/// full page.
		/// </summary>
		private void getNextBoard()
		{
			if (_prevBoardNotComplete)
				getBoard();
		}

		private void getBoard()
		{
			getBoard(_currentSearchPage);
		}

		private void getBoard(int nextPageId)
		{
			if (_searchInProgress)
				return;

			_searchInProgress = true;

			// Page 1 starts a new list, so the current tab's source is emptied here. receiveList
			// always appends, and without this step new results would be added under the old ones.
			if (nextPageId == 1)
			{
				_ladderWindow.loadingActive = true;

				if (_ladderWindow.currentTab == Tabs.Clans)
					_ladderClansDataSource.UpdateLadder(new List<GOClanMeta>());
				else
					_ladderPlayersDataSource.UpdateLadder(new List<GOUserInfoWrapper>());
			}

			// Drops any handler left by an earlier request, so a late reply meant for the other
			// tab is not delivered here.
			modelsDesubscribe();

			if (_ladderWindow.currentTab == Tabs.Clans)
			{
				_clanModel.onClanLadderReceived += clanLadderReceived;

				_clanModel.clansSearch(
					_currentSearch.points_from.HasValue ? _currentSearch.points_from.Value : 0,
					_currentSearch.members_from.HasValue ? _currentSearch.members_from.Value : 0,
					_currentSearch.country == "ALL" ? string.Empty : _currentSearch.country,
					nextPageId, _currentSearch.name, _currentSearch.available
				);
			}
			else
			{
				_playerSearchModel.onSearchComplete += playerSearchComplete;
				_playerSearchModel.search(
					_currentSearch.raiting_from.HasValue ? _currentSearch.raiting_from.Value : 0,
					_currentSearch.power_from.HasValue ? _currentSearch.power_from.Value : 0,
					nextPageId, _currentSearch.name, _currentSearch.without_clan_only
				);
			}
		}

		private void playerSearchComplete(List<GOUserInfoWrapper> itemList)
		{
			_playerSearchModel.onSearchComplete -= playerSearchComplete;

			// The window may have been destroyed while the request was pending; the reply is then
			// dropped.
			if (_ladderWindow == null || _ladderWindow.gameObject == null)
				return;

            _playersList = itemList;
			receiveList();
		}

		private void clanLadderReceived(List<GOClanMeta> clanList)
		{
			_clanModel.onClanLadderReceived -= clanLadderReceived;

			if (_ladderWindow == null || _ladderWindow.gameObject == null)
				return;

            _clanList = clanList;
            receiveList();
		}

		/// <summary>
		/// Example: a request for page 1 returns 50 clans. The page becomes 2, updateLadder appends
		/// them to the emptied source, and 50 equals MaxElementsCount, so the next scroll-end
		/// fetches page 2. A reply of 37 rows stops further fetching.
		/// </summary>
		private void receiveList()
		{
			_currentSearchPage++;
			updateLadder();

			// Reads the list of the tab now shown, which is the tab that was current when the
			// request was made unless a tab change intervened.
			var tabCount = _ladderWindow.currentTab == Tabs.Clans ? _clanList.Count : _playersList.Count;
			_prevBoardNotComplete = tabCount == MaxElementsCount;

			_searchInProgress = false;
		}

		private void loadBoard(object data)
		{
			_currentSearchPage = 1;
			getBoard(_currentSearchPage);
		}

		private void updateLadder()
		{
			// After the increment in receiveList the page is at least 2, so every reply is
			// appended rather than replacing the list.
			if (_ladderWindow.currentTab == Tabs.Clans)
				_ladderClansDataSource.UpdateLadder(_clanList, _currentSearchPage > 1);
			else
				_ladderPlayersDataSource.UpdateLadder(_playersList, _currentSearchPage > 1);

			if (_currentSearch?.country != null)
				_ladderWindow.changeSelectedFlag(_currentSearch.country);

			_ladderWindow.loadingActive = false;

			_ladderWindow.setEmptyLabel(( _ladderWindow.currentTab == Tabs.Clans ? _ladderClansDataSource.Count : _ladderPlayersDataSource.Count) == 0);

			_ladderWindow.setSearchClanName(_currentSearch.name);
		}

		/// <summary>
		/// When the player has joined a clan while the ladder is visible, the ladder is closed and
		/// the clan screen opens instead.
		/// </summary>
		private void playerStatusUpdated(object data)
		{
			if (_isShowWindow && ClanGOHelper.isPlayerInClan)
			{
				_ladderWindow.close();
				var clanPresenter = IoCHelper.instantiate<ClanPresenter>();
				clanPresenter.showClan();
			}
		}

		/// <summary>
		/// A non-empty country, including "ALL", is saved locally so getDefaultSearch restores it
		/// next time. The search then restarts from page 1 with the new filters.
		/// </summary>
		private void applySearch(SearchParameters searchParameters)
		{
			if (!string.IsNullOrEmpty(searchParameters.country))
				_gameModel.localSave(new LastLadderRegion{ region = searchParameters.country }, LastLadderRegionFileName);

			_currentSearch = searchParameters;
			_searchWindow.close();

			_currentSearchPage = 1;
			_prevBoardNotComplete = false;

			getBoard(_currentSearchPage);
		}

		private void jointToClan(int id)
		{
			_clanModel.clanJoin(id.ToString());
		}

		private void showClan(int id)
		{
			var clanPresenter = IoCHelper.instantiate<ClanPresenter>();
			clanPresenter.showClanLobby(id.ToString());
		}

		private void invitePlayer(string id)
		{
			_clanModel.inviteUser(id);
		}

		/// <summary>
		/// Resetting to page 1 makes getBoard clear the list first. If a request is still pending,
		/// this new search is ignored.
		/// </summary>
		private void updateNameSearch(string nameSearch)
		{
			_currentSearchPage = 1;
			_currentSearch.name = nameSearch;
			getBoard();
		}

		/// <summary>
		/// Clears the name filter and forces the pending flag and handlers off, so the new tab's
		/// first page loads even while the old tab's request is unanswered.
		/// </summary>
		private void onTabChangedEvent(Tabs tab)
		{
			if (_currentSearch != null)
			{
				_currentSearch.name = null;
				_ladderWindow.setSearchClanName(_currentSearch.name);
			}

			_prevBoardNotComplete = false;
			_searchInProgress = false;

			modelsDesubscribe();

			_ladderWindow.setTab(tab);
			loadBoard(null);
		}

		/// <summary>
		/// Redraws the visible player rows so their invite state is current. This runs only on a
		/// loaded players tab with no request pending.
		/// </summary>
		private void onClanInvitesUpdate()
		{
			if (_ladderWindow.currentTab == Tabs.Players && _playersList != null && _ladderPlayersDataSource != null && !_searchInProgress)
			{
				_ladderWindow.playersView.updateCurrentItems();
			}
		}

		private void onClanDestroed()
		{
			// The clan list shown may include the destroyed clan, so the whole window is rebuilt
			// with reset paging.
			if (_ladderWindow != null && _ladderWindow.currentTab == Tabs.Clans)
			{
				_ladderWindow.close(true, true);
				showClanLadder();
			}
		}

		private void modelsDesubscribe()
		{
			_clanModel.onClanLadderReceived -= clanLadderReceived;
			_playerSearchModel.onSearchComplete -= playerSearchComplete;
		}

		/// <summary>
		/// The region saved by applySearch takes precedence over the user's own country when it is
		/// non-empty.
		/// </summary>
		private SearchParameters getDefaultSearch()
		{
			string defaultCountry = _clanModel.getUserCountry();
			var lastCountry = _gameModel.localLoad<LastLadderRegion>(LastLadderRegionFileName);

			if (lastCountry != null && !string.IsNullOrEmpty(lastCountry.region))
				defaultCountry = lastCountry.region;

			return new SearchParameters { country = defaultCountry };
		}
	}
}
