/*
 * Clan header view that shows the name, avatar, member and online counts and the league badge, and
 * opens the clan lobby when the info button is clicked. The count format chosen in update is
 * remembered, so later updateMembersCount calls keep using the same short or long text.
 */
using Data.GameObjects.League;
using Game;
using Game.Auxiliary;
using GameGUI.Windows.Clan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
    public class ClanInfoView : GUIView
    {
        public const string MemberLocPath = "clans/clans_ladder/members_count";
        public const string ShortMemberLocPath = "clans/clan_war/statistics/members";
        public const string MemberOnlineLocPath = "clans/clan_window/online_count";

        [SerializeField] private Text clanName;
        [SerializeField] private ClanIconItem clanLogo;
        [SerializeField] private Button clanInfoBtn;
        [SerializeField] private TextMeshProUGUI memberCount;
        [SerializeField] private TextMeshProUGUI onlineCount;
        [SerializeField] private GameObject _leagueLogoGO;
        [SerializeField] private TextMeshProUGUI _leagueNum;
        [SerializeField] private Image _leagueLogo;
        /// <summary>
        /// Set by update and read by updateMembersCount, so a count refresh keeps the same wording
        /// as the first display.
        /// </summary>
        private bool _shortMemberCount;

        public void update(string clanId, string name, string avatar, int user_count = -1, bool isShortMembersCount = false)
        {
            _shortMemberCount = isShortMembersCount;
            clanName.text = name;
            clanLogo.updateAvatar(avatar);
            // The default user_count of -1 leaves the member text unchanged. Zero is still
            // displayed.
            if (user_count >= 0)
                memberCount.text = string.Format(localization.localized(isShortMembersCount ? ShortMemberLocPath : MemberLocPath), user_count);
            // The click handler is replaced only when a clan id is given, which keeps one listener
            // per button.
            if (clanInfoBtn != null && !string.IsNullOrEmpty(clanId))
            {
                clanInfoBtn.onClick.RemoveAllListeners();
                clanInfoBtn.onClick.AddListener(() => showClan(clanId));
            }
        }
        
        public void updateMembersCount(int user_count, int user_count_online)
        {
            // Unlike update, this always rewrites the member count, whatever its value. The online
            // count is written only when it is zero or more.
            memberCount.text = string.Format(localization.localized(_shortMemberCount ? ShortMemberLocPath : MemberLocPath), user_count);
            if (user_count_online >= 0)
                onlineCount.text = string.Format(localization.localized(MemberOnlineLocPath), user_count_online);
        }

        private void showClan(string id)
        {
            // A fresh presenter is created on every click.
            var cp = Core.IoCHelper.instantiate<ClanPresenter>();
            cp.showClanLobby(id);
        }

        public void setLeagueInfo(string league)
        {
            // Views without a league badge object skip league handling entirely.
            if (_leagueLogoGO != null)
            {
                var info = ClanGOHelper.getLeagueInfo(league);
                // The badge is hidden when the league is null or has no info entry.
                if (info == null || league == null)
                {
                    _leagueLogoGO.SetActive(false);    
                }
                else
                {
                    // The index is zero-based but displayed from 1, so ind 0 shows "1".
                    _leagueNum.text = (info.ind + 1).ToString();
                    _leagueLogo.color = GUIUtils.hexToColor(info.color);
                    _leagueLogoGO.SetActive(true);
                }
            }
        }
    }
}
