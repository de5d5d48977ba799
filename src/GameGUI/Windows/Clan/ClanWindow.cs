/*
 * Clan dialog with five tabs: members, requests, candidates, activity and stash. Each tab's
 * content is a GameObject in _tabsContent at the same index. Awake builds the tab panel, hides the
 * requests and candidates tabs and records two bottom offsets for the content area. Start selects
 * tab 0, which raises onTabChange so a subscribed presenter loads the members. The presenter then
 * pushes data through the set methods, and those methods also switch tab and button visibility by
 * rank and rights.
 */
using Core;
using Data;
using Data.GameObjects.Clan;
using GameGUI.Notification;
using GameGUI.Windows.Profile;
using Platform;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
    public class ClanWindow : GUIDialog
    {
        const string LogTag = "ClanWindow";

        const string MemberTabLocPath = "clans/clan_window/tab/members";
        const string RequestTabLocPath = "clans/clan_window/tab/requests";
        const string CandidateTabLocPath = "clans/clan_window/tab/candidates";
        const string ActivityTabLocPath = "dialog/clan_profile/tab/activities";
        const string StashTabLocPath = "clans/clan_stash/title";

        [SerializeField]
        private TabPanel _tabPanel;
        [SerializeField]
        private GameObject[] _tabsContent;

        /// <summary>
        /// Its bottom offset is switched between the two values saved in Awake.
        /// </summary>
        [SerializeField]
        private RectTransform _contentRect;

        [SerializeField]
        private MemberView _memberView;
        [SerializeField]
        private RequestView _requestView;
        [SerializeField]
        private CandidatesView _candidatesView;
        [SerializeField]
        private ClanActivityView _clanActivity;
        [SerializeField]
        private EnemyStashView _stashView;
        [SerializeField]
        private ClanInfoView _clanInfo;

        [SerializeField]
        private GameObject _memberElement;
        [SerializeField]
        private GameObject _requestElement;

        [SerializeField]
        private Button _clanSettingsBtn;

        [SerializeField]
        private Button _refreshCandidatesBtn;

        #region mobius
        /// <summary>
        /// Used to look up the player's rank in this clan when the member list is set.
        /// </summary>
        string _clanId;
        string _playerId;

        readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
        #endregion mobius

        public MemberView memberView
        {
            get { return _memberView; }
        }

        public RequestView requestView
        {
            get { return _requestView; }
        }

        public CandidatesView candidatesView
        {
            get { return _candidatesView; }
        }

        public ClanActivityView activityView
        {
            get { return _clanActivity; }
        }

        public EnemyStashView stashView
        {
            get { return _stashView; }
        }

        public event Action<int> onTabChange;
        public event Action onClanSettingsClick;
        public event Action onCandidateRefreshClick;

        //------------------------------------------------------------------------------------------------------------//
        #region mobius

        protected override void Awake()
        {
            base.Awake();
            initTabPanel();

            // Existing listeners are removed first, so each click raises only the window's own
            // event.
            _clanSettingsBtn.onClick.RemoveAllListeners();
            _clanSettingsBtn.onClick.AddListener(() =>
            {
                if (onClanSettingsClick!=null) onClanSettingsClick();
            });

            _refreshCandidatesBtn.onClick.RemoveAllListeners();
            _refreshCandidatesBtn.onClick.AddListener(()=>
            {
                if(onCandidateRefreshClick!=null) onCandidateRefreshClick();
            });

            // The default offset keeps the inspector layout. The custom one sets the bottom to 0,
            // which is used when the clan settings button is hidden.
            _contentDefaultOffset = new Vector2(_contentRect.offsetMin.x,_contentRect.offsetMin.y);
            _contentCustomOffset = new Vector2(_contentRect.offsetMin.x,0);
        }

        //------------------------------------------------------------------------------------------------------------//
        public void Start()
        {
            // Selecting tab 0 raises onTabChange, which makes the presenter load the member list.
            ChangeTab(0);
        }

        //------------------------------------------------------------------------------------------------------------//
        public void setClanData(string clanId, GOInnerClanInfo clanDataInfo, int clanMembers, int online=-1, bool isMyClan = true)
        {
            // The stash tab (index 4) is shown only for a foreign clan, and the activity log only
            // for the player's own. online defaults to -1 when no online count is given.
            _clanId = clanId;
            _clanInfo.update(clanId, clanDataInfo.name, clanDataInfo.avatar);
            _clanInfo.updateMembersCount(clanMembers, online);
            _clanInfo.setLeagueInfo(clanDataInfo.league);
            _clanActivity.setExtraClanData(clanDataInfo);
            _clanActivity.logActive = isMyClan;
            _tabPanel.tabButton(4).gameObject.SetActive(!isMyClan);
        }

        //------------------------------------------------------------------------------------------------------------//
        public void setPlayerId(string playerId)
        {
            _playerId = playerId;
        }

        private Vector2 _contentDefaultOffset;
        private Vector2 _contentCustomOffset;

        //------------------------------------------------------------------------------------------------------------//
        public void setMemberDataSource(List<GOClanMember> members)
        {
            // lastElementUserId is taken from the last member; an empty list leaves the previous
            // value.
            _memberView.playerId = _playerId;
            if (members.Any())
            {
                _memberView.lastElementUserId = members.Last().user.userId;
            }
            _memberView.setDataSource(members);

            ClanMemberRank userRank = ClanGOHelper.getUserClanRole(_clanId);
            bool canCangeClanSettings = ClanGOHelper.PlayerRights.canChangeClanSettings;

            // The settings button is shown only when the player holds a rank in this clan and also
            // has the right to change settings.
            _clanSettingsBtn.transform.parent.gameObject.SetActive(userRank != ClanMemberRank.none && canCangeClanSettings);

            // The content offset depends on the rights alone, not on the rank.
            _contentRect.offsetMin = canCangeClanSettings ? _contentDefaultOffset : _contentCustomOffset;

            // Any rank above plain member unlocks the requests and candidates tabs. Nothing here
            // hides them again.
            if (userRank != ClanMemberRank.none && userRank != ClanMemberRank.clan_member)
            {
                showLeaderTabs();
            }
            _memberView.deactivateLastContext();
        }

        //------------------------------------------------------------------------------------------------------------//
        public void setRequestDataSource(List<GOClanRequest> requests)
        {
            // Same pattern as the member list: remember the last user, fill the list, then close
            // any open context menu.
            if (requests.Any())
            {
                _requestView.lastElementUserId = requests.Last().user.userId;
            }
            _requestView.setDataSource(requests);
            _requestView.deactivateLastContext();
        }

        //------------------------------------------------------------------------------------------------------------//
        public void setCandidatesDataSource(List<GOClanCandidates> candidates)
        {
            if (candidates.Any())
            {
                _candidatesView.lastElementUserId = candidates.Last().user.userId;
            }
            _candidatesView.setDataSource(candidates);
            _candidatesView.deactivateLastContext();
        }

        //------------------------------------------------------------------------------------------------------------//
        public void setActivity(List<Chart> parts)
        {
            _clanActivity.showChart(parts);
        }

        //------------------------------------------------------------------------------------------------------------//
        /// <summary>
        /// Инициализирует таб панельку
        /// </summary>
        void initTabPanel()
        {
            // The order of this list fixes the tab indices used elsewhere: 0 members, 1 requests,
            // 2 candidates, 3 activity, 4 stash.
            var tabs = new List<string>
            {
                _localization.instance.localizedOrKey(MemberTabLocPath),
                _localization.instance.localizedOrKey(RequestTabLocPath),
                _localization.instance.localizedOrKey(CandidateTabLocPath),
                _localization.instance.localizedOrKey(ActivityTabLocPath),
                _localization.instance.localizedOrKey(StashTabLocPath)
            };

            _tabPanel.init(tabs.ToArray());
            _tabPanel.current = 0;
            _tabPanel.onSelected += ChangeTab;
            // The requests and candidates tabs stay hidden until showLeaderTabs. The requests tab
            // button is also registered for clan join notifications.
            _tabPanel.tabButton(1).gameObject.SetActive(false);
            _tabPanel.tabButton(2).gameObject.SetActive(false);
            _tabPanel.tabButton(1).gameObject.notifyMeAbout(NotificationType.ClanJoin);
        }
        //------------------------------------------------------------------------------------------------------------//
        /// <summary>
        /// Смена контента в окне в зависимости от таб панельки
        /// </summary>
        void ChangeTab(int index)
        {
            // All content is hidden before the selected entry is shown, so exactly one tab's
            // content stays active.
            foreach (GameObject obj in _tabsContent)
            {
                obj.SetActive(false);
            }

            _tabsContent[index].SetActive(true);
            unfocusedElements();
            if (onTabChange != null) onTabChange(index);

            // The candidates tab always gets the default bottom offset, whatever
            // setMemberDataSource chose.
            if (index == 2)
            {
                _contentRect.offsetMin = _contentDefaultOffset;
            }
        }

        /// <summary>
        /// Closes the context menus of the requests and candidates lists and removes focus from the
        /// activity view.
        /// </summary>
        void unfocusedElements()
        {
            _requestView.deactivateLastContext();
            _candidatesView.deactivateLastContext();
            _clanActivity.unFocus();
        }

        void showLeaderTabs()
        {
            _tabPanel.tabButton(1).gameObject.SetActive(true);
            _tabPanel.tabButton(2).gameObject.SetActive(true);
        }

        #endregion
    }
}
