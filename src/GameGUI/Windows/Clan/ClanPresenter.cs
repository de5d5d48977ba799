/*
 * Drives the clan window either for the player's own clan or for another clan opened from the
 * lobby. showClan fills the window at once from player state. showClanLobby asks the clan model
 * for a profile and builds the window when the profile event arrives. Once a window is loaded, the
 * presenter subscribes to model, window and dispatcher events, and shutdown removes the model and
 * dispatcher handlers when the window closes. Each tab switch starts a load for that tab: most
 * loads turn on the loading indicator, attach a handler that detaches itself when it runs, then
 * call the model. That handler pushes the result into the window.
 */
using Core;
using Data;
using Game;
using GameGUI.Notification;
using Helpers;
using Server;
using System;
using System.Collections.Generic;
using System.Linq;
using Data.GameObjects.Clan;
using UnityEngine;

namespace GameGUI.Windows.Clan
{
    public class ClanPresenter
    {
        const string LogTag = "ClanPresenter";

        readonly ILog _log;
        readonly IClanModel _clanModel;
        readonly ILeagueModel _leagueModel;
        readonly IGUIManager _guiManager;
        readonly IServer _server;
        /// <summary>
        /// Resolved only when .instance is first read, so these services need not be passed to the
        /// constructor.
        /// </summary>
        readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
        readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();

        ClanWindow _clanWindow;
        /// <summary>
        /// Last tab index the window reported; the refresh handlers redraw only when their tab is
        /// the selected one.
        /// </summary>
        Tab _selectedTab;
        /// <summary>
        /// Working copy of the candidates list, so an invited user can be removed locally without a
        /// new server load.
        /// </summary>
        List<GOClanCandidates> _currentCandidates = new List<GOClanCandidates>();

        /// <summary>
        /// Holds the target user between showing the leader-change warning and its confirmation.
        /// </summary>
        string _newLeadUserId;

        MessageBoxWindow _deleteWarning;
        MessageBoxWindow _changeLeadWarning;

        #region mobius

        const string DefaultChatRoom = "dev:dev";

        /// <summary>
        /// Profile of the clan opened from the lobby; null in own-clan mode, which makes the
        /// activity tab fetch the player's clan profile instead.
        /// </summary>
        GOExtraClanInfo _lobbyInfo;
        string _clanId;
        /// <summary>
        /// True when the shown clan is the player's; gates refreshData and member rights.
        /// </summary>
        bool isMyClan;
        #endregion

        public ClanPresenter(ILog _log, IClanModel _clanModel, ILeagueModel leagueModel,IGUIManager _guiManager,IServer _server)
        {
            this._log = _log;
            this._clanModel = _clanModel;
            this._guiManager = _guiManager;
            this._server = _server;
            _leagueModel = leagueModel;
        }

        /// <summary>
        /// Wired to the window's onClosing. Removing these handlers keeps a closed window from
        /// receiving model updates or war events; it also drops a request load that is still
        /// pending.
        /// </summary>
        void shutdown(IGUIView a)
        {
            _clanModel.onPlayerClanUpdate -= refreshData;
            _clanModel.onUsersInfoLoad -= loadRequests;
            _clanModel.onClanCandidatesUpdate -= loadCandidatesInfo;
            _clanModel.onClanMemebersUpdate -= refresMembers;
            _clanModel.onClanRequestUpdate -= activateRequestView;
            _clanModel.onClanInvitesUpdate -= activateRequestView;
            _eventDispatcher.instance.removeEventListener("clan_war_prepare", reloadTabOnChangeWar);
            _eventDispatcher.instance.removeEventListener("clan_war_end", reloadTabOnChangeWar);
        }

        #region new
        /// <summary>
        /// Own-clan mode: lobby info is cleared and subscriptions are made before the window is
        /// filled. The league from the league model overwrites the one stored in the clan info.
        /// </summary>
        public void showClan()
        {
            _lobbyInfo = null;
            isMyClan = true;

            _clanWindow = _guiManager.loadWindow<ClanWindow>();
            subscribeClanData();

            var clan = _playerState.instance.state.clan;
            _clanId = clan.id;
            clan.info.league = _leagueModel.myLeague;
            _clanWindow.setClanData(clan.id, clan.info, clan.members.Count, ClanGOHelper.onlineUsersCount);
            _clanWindow.setPlayerId(_playerState.instance.id);
            _clanWindow.show();
        }

        /// <summary>
        /// The window is not created here; it appears once clanDataLobbyReceived gets the profile.
        /// </summary>
        public void showClanLobby(string clanId)
        {
            _clanId = clanId;
            _clanModel.getClanProfile(clanId);
            _clanModel.onClanProfileReceived += clanDataLobbyReceived;
        }

        /// <summary>
        /// Detaches itself, so it runs once per request. It does nothing when a ClanWindow is
        /// already current or the profile has no members. isMyClan is computed from the id, so
        /// opening one's own clan through the lobby still grants member rights.
        /// </summary>
        public void clanDataLobbyReceived(GOExtraClanInfo clan)
        {
            _clanModel.onClanProfileReceived -= clanDataLobbyReceived;
            if (_guiManager.currentWindow != null && _guiManager.currentWindow is ClanWindow) return;
            if (clan != null && clan.members != null)
            {
                _clanWindow = _guiManager.loadWindow<ClanWindow>();
                subscribeClanData();

                _lobbyInfo = clan;
                isMyClan = ClanGOHelper.isPlayerInClanById(_clanId);
                _clanWindow.setClanData(_clanId, clan, clan.members.Count, ClanGOHelper.getOnlineUsersCountByMembers(new List<string>(clan.members.Keys)), isMyClan);
                _clanWindow.setPlayerId(_playerState.instance.id);
                _clanWindow.show();
                if (!isMyClan)
                {
                    var warData = ClanGOHelper.playerClanData.war;
                    // For a foreign clan, the stash view gets the full stash and the capturable
                    // part, computed from the player's clan war steal coefficients.
                    var currentStash = MathHelper.captureStashValue(clan.stash, warData.stash_steal_coef_1, warData.stash_steal_coef_2, warData.stash_steal_coef_3);
                    _clanWindow.stashView.setStashData(clan.stash, currentStash);
                }
            }
        }
        #endregion new

        /// <summary>
        /// Called each time a window is loaded. The model and dispatcher handlers added here are
        /// matched by the removals in shutdown.
        /// </summary>
        void subscribeClanData()
        {
            _clanModel.onPlayerClanUpdate += refreshData;

            _clanModel.onClanMemebersUpdate += refresMembers;
            _clanModel.onClanRequestUpdate += activateRequestView;
            _clanModel.onClanInvitesUpdate += activateRequestView;

            _clanWindow.onTabChange += reloadDataTab;
            _clanWindow.onClosing += shutdown;
            _clanWindow.onClanSettingsClick += openClanSettings;

            // Passing false bypasses the early return in activateCandidatesView, so the refresh
            // button always fetches again.
            _clanWindow.onCandidateRefreshClick+=()=>  activateCandidatesView(false);

            _clanWindow.requestView.onStatusChange += requestStatusChange;

            _clanWindow.candidatesView.onInviteUser += inviteUser;

            _clanWindow.memberView.onDeleteMemberClick += deleteClanMember;
            _clanWindow.memberView.onChangeRankClick += changeRank;
            _clanWindow.activityView.onShowClanLog += showClanLog;
            // Re-checked on every show, since the player may have left the clan while the window
            // was hidden.
            _clanWindow.onShow += checkClanAndQuit;

            _eventDispatcher.instance.addEventListener("clan_war_prepare", reloadTabOnChangeWar);
            _eventDispatcher.instance.addEventListener("clan_war_end", reloadTabOnChangeWar);
        }

        /// <summary>
        /// On war prepare or end, the cached candidates' busy flags are set from whether the clan
        /// is at war, and then the selected tab is reloaded.
        /// </summary>
        void reloadTabOnChangeWar(object obj)
        {
            if (_selectedTab == Tab.Candidates)
            {
                for (int i = 0; i < _currentCandidates.Count; i++)
                {
                    _currentCandidates[i].user.userInfo.isBusy = ClanGOHelper.isClanInWar;
                }
            }
            reloadDataTab((int) _selectedTab);
        }

        /// <summary>
        /// Closes the window in own-clan mode once the player no longer belongs to a clan.
        /// </summary>
        void checkClanAndQuit(GUIDialog dialog)
        {
            if (!ClanGOHelper.isPlayerInClan && isMyClan && _clanWindow != null)
            {
                _clanWindow.close(true, true);
            }
        }

        /// <summary>
        /// Converts the window's tab index to Tab and remembers it. Indices without a case are
        /// stored but load nothing.
        /// </summary>
        void reloadDataTab(int index)
        {
            var tabIndex = (Tab)index;
            _selectedTab = tabIndex;
            switch (tabIndex)
            {
                case Tab.Members:
                    activateMemberView();
                    break;
                case Tab.Request:
                    activateRequestView();
                    break;
                case Tab.Candidates:
                    activateCandidatesView(true);
                    break;
                case Tab.Activity:
                    activateProfileView();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// An empty clan id means the player has no clan any more, so the window closes. Foreign
        /// clans ignore this event. Otherwise the header is updated and only the visible members or
        /// requests tab reloads.
        /// </summary>
        void refreshData(GOClan clan)
        {
            if (string.IsNullOrEmpty(clan.id))
            {
                if (_clanWindow.isShowed) _clanWindow.close(true, true);
                return;
            }
            if (!isMyClan) return;
            clan.info.league = _leagueModel.myLeague;
            _clanWindow.setClanData(_clanId, clan.info, clan.members.Count);
            _clanWindow.loadingActive = false;
            refresMembers();
            refresRequests();
        }

        /// <summary>
        /// Creates a log presenter through IoC and limits it to the clan event log.
        /// </summary>
        void showClanLog()
        {
            var clanLogPresenter = IoCHelper.instantiate<ClanLogPresenter>();
            clanLogPresenter.setFilter(ClanLogFilter.clan_event_log);
        }

        /// <summary>
        /// refresMembers, refresRequests and refreshCandidates reload only when their tab is
        /// selected, so a background update never redraws a hidden list.
        /// </summary>
        void refresMembers()
        {
            if (_selectedTab == Tab.Members)
            {
                loadClanMember();
            }
        }

        void refresRequests()
        {
            if (_selectedTab == Tab.Request)
            {
                loadRequests();
            }
        }

        void refreshCandidates()
        {
            if (_selectedTab == Tab.Candidates)
            {
                loadCurrentCandidates();
            }
        }

        /// <summary>
        /// Detaches itself, like the other one-shot loaders, before drawing the activity chart.
        /// </summary>
        void refreshProfile(GOExtraClanInfo clan)
        {
            _clanModel.onClanProfileReceived -= refreshProfile;
            if (_selectedTab == Tab.Activity)
            {
                loadProfile(clan);
            }
        }

        /// <summary>
        /// Opens the clan presenter in edit mode and closes any open context menu in the member
        /// list.
        /// </summary>
        void openClanSettings()
        {
            var crateClanPresenter = IoCHelper.instantiate<CreateClanPresenter>();
            crateClanPresenter.ChangeWindowMode(isCreate: false);
            _clanWindow.memberView.deactivateLastContext();
        }

        #region mobius
        void activateMemberView()
        {
            loadClanMember();
        }

        /// <summary>
        /// Own-clan members come from the model; foreign members are looked up from the lobby
        /// profile's member keys. memberView.isMyClan is true only when the shown clan id equals
        /// the player's clan id.
        /// </summary>
        void loadClanMember()
        {
            _clanWindow.loadingActive = false;

            var users = new List<GOClanMember>();

            if (isMyClan)
            {
                users = _clanModel.getMyClanMembers();
                _clanWindow.memberView.isMyClan = true;
            }
            else
            {
                users = _clanModel.getClanMembers(_lobbyInfo.members);
                if (ClanGOHelper.isPlayerInClan)
                {
                    Debug.LogWarning(_clanId + " : " + _playerState.instance.state.clan.id);
                    bool isTrue = _clanId == _playerState.instance.state.clan.id;
                    _clanWindow.memberView.isMyClan = isTrue;
                }
                else
                {
                    _clanWindow.memberView.isMyClan = false;
                }
            }

            _clanWindow.setMemberDataSource(users);
        }

        /// <summary>
        /// Also runs on request and invite update events. The indicator stays on until loadRequests
        /// runs after the users' info has loaded.
        /// </summary>
        void activateRequestView()
        {
            _clanWindow.loadingActive = true;
            _clanModel.onUsersInfoLoad += loadRequests;
            _clanModel.loadRequestsInfo();
        }

        void loadRequests()
        {
            _clanWindow.loadingActive = false;
            _clanModel.onUsersInfoLoad -= loadRequests;
            var requests = _clanModel.getMyClanRequests();
            _clanWindow.setRequestDataSource(requests);
        }

        /// <summary>
        /// A lobby profile is drawn straight away; otherwise the player's clan profile is fetched
        /// and drawn by refreshProfile.
        /// </summary>
        void activateProfileView()
        {
            if (_lobbyInfo == null)
            {
                _clanWindow.loadingActive = true;
                _clanModel.onClanProfileReceived += refreshProfile;
                _clanModel.getClanProfile(_playerState.instance.state.clan.id);
            }
            else
            {
                loadProfile(_lobbyInfo);
            }

        }

        void loadProfile(GOExtraClanInfo clan)
        {
            _clanWindow.loadingActive = false;
            _clanWindow.setActivity(ClanPresenterExtension.getChart(clan));
        }

        /// <summary>
        /// With forceUpdate true (a tab switch), an already filled list is kept as is. With false
        /// (the refresh button), candidates are always fetched. The chain is loadClanCandidates,
        /// then onClanCandidatesUpdate, then loadCandidatesInfo, then onUsersInfoLoad, then
        /// loadCandidatesFromModel.
        /// </summary>
        void activateCandidatesView(bool forceUpdate)
        {
            if (_clanWindow.candidatesView.userElements != null) _clanWindow.candidatesView.deactivateLastContext();

            if (forceUpdate && _clanWindow.candidatesView.userElements != null && _clanWindow.candidatesView.userElements.Count > 0) return;
            _clanWindow.loadingActive = true;
            _clanModel.onClanCandidatesUpdate += loadCandidatesInfo;
            _clanModel.loadClanCandidates();
        }

        void loadCandidatesInfo()
        {
            _clanModel.onClanCandidatesUpdate -= loadCandidatesInfo;
            _clanModel.onUsersInfoLoad += loadCandidatesFromModel;
            _clanModel.loadCandidatesInfo();
        }

        void loadCandidatesFromModel()
        {
            _clanModel.onUsersInfoLoad -= loadCandidatesFromModel;
            // Copied into a new list so that RemoveAll in inInviteSuccess leaves the model's list
            // untouched.
            _currentCandidates = new List<GOClanCandidates>(_clanModel.getMyClanCandidates());
            loadCurrentCandidates();
        }

        void loadCurrentCandidates()
        {
            _clanWindow.loadingActive = false;
            _clanWindow.setCandidatesDataSource(_currentCandidates);
        }

        void requestStatusChange(string request_id, bool isAccept)
        {
            if (isAccept)
            {
                _clanModel.applyRequest(request_id);
            }
            else
            {
                _clanModel.rejectRequest(request_id);
            }
        }

        /// <summary>
        /// Removing one's own id is treated as the leader leaving: a warning is shown and leaveClan
        /// runs only on confirmation. Any other id is removed at once.
        /// </summary>
        void deleteClanMember(string user_id)
        {
            if (_playerState.instance.playerId.ToString() == user_id)
            {
                _deleteWarning = SimpleWarningWindow.show(SimpleWarningWindow.ResourceType.DeleteClanLead);
                _deleteWarning.onOk += deleteConfim;
            }
            else
            {
                _clanWindow.loadingActive = true;
                _clanModel.leaveClan(user_id);
            }
        }

        void deleteConfim()
        {
            _clanWindow.loadingActive = true;
            _clanModel.leaveClan(_playerState.instance.playerId.ToString());
        }

        /// <summary>
        /// Promoting a first assistant transfers leadership, so that case needs a confirmation.
        /// Every other rank change goes straight to the model.
        /// </summary>
        void changeRank(string user_id, ClanMemberRank currentRank, bool isUp)
        {
            if (isUp && currentRank == ClanMemberRank.clan_first_assistant)
            {
                _newLeadUserId = user_id;
                _changeLeadWarning = SimpleWarningWindow.show(SimpleWarningWindow.ResourceType.ChangeClanLead);
                _changeLeadWarning.onOk += changeLeaderConfim;
            }
            else
            {
                _clanWindow.loadingActive = true;
                _clanModel.changeRank(user_id, isUp);
            }
        }

        void changeLeaderConfim()
        {
            _clanWindow.loadingActive = true;
            _clanModel.changeClanLead(_newLeadUserId);
        }

        /// <summary>
        /// On success, inInviteSuccess drops the invited user from the local list and redraws it
        /// without another fetch.
        /// </summary>
        void inviteUser(string user_id)
        {
            _clanWindow.loadingActive = true;
            _clanModel.inviteUser(user_id);
            _clanModel.onInviteCandidate += inInviteSuccess;
        }

        void inInviteSuccess(string user_id)
        {
            _clanWindow.loadingActive = false;
            if(_clanWindow.candidatesView!=null){
               _currentCandidates.RemoveAll(candidate => candidate.user.userId == user_id);
               _clanWindow.candidatesView.deactivateLastContext();
               loadCurrentCandidates();
            }
        }
        #endregion mobius
    }
}
