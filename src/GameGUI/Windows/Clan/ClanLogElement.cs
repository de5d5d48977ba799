/*
 * Fills one row of the clan log list, choosing among three layouts by the logFilter the list
 * window assigns before each SetData call. Event-log rows show the clan rating with an up or down
 * change. Stash-log rows show the stash's clan points with a change. Any other filter gets a
 * member row with a coloured, localized action line. Rating and stash rows share formatName, which
 * turns on a logo for the entry type and builds the title text from a localized template.
 */
using Data;
using Data.GameObjects.Clan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
    public class ClanLogElement : ClanPersonElement<GOClanLog>
    {
        [SerializeField]
        private GameObject userInfo;

        [SerializeField]
        private GameObject eventInfo;

        [SerializeField]
        private TextMeshProUGUI info;

        [SerializeField]
        private GameObject eventLogo;

        [SerializeField]
        private GameObject bossLogo;

        [SerializeField]
        private ClanIconItem clanLogo;

        [SerializeField]
        private GameObject stashLogo;

        [SerializeField]
        private Text eventName;

        [SerializeField]
        private TextMeshProUGUI additional_description;

        [SerializeField]
        private TextMeshProUGUI up;

        [SerializeField]
        private TextMeshProUGUI down;

        [SerializeField]
        private TextMeshProUGUI clanRating;

        [SerializeField]
        private RewardPanel stashData;

        /// <summary>
        /// Must be set before SetData; ClanLogWindow copies its current filter here for every row
        /// it binds.
        /// </summary>
        public ClanLogFilter logFilter { get; set; }

        public override void SetData(GOClanLog data)
        {
            base.SetData(data);

            // clan_event_log and clan_stash_log pick their own layouts; every other filter value,
            // clan_member included, falls to the member layout.
            if (logFilter == ClanLogFilter.clan_event_log)
            {
                clanRatingInfo(data);
            }
            else if (logFilter == ClanLogFilter.clan_stash_log)
            {
                clanStashInfo(data);
            }
            else
            {
                membersDataInfo(data);
            }
        }

        private void clanRatingInfo(GOClanLog data)
        {
            clanRating.text = data.clanRating.ToString();
            eventInfo.SetActive(true);

            // Only one arrow shows, holding the magnitude: a rating_change of -15 puts 15 in down,
            // and a change of 0 shows neither arrow.
            if (data.rating_change > 0)
            {
                up.gameObject.SetActive(true);
                up.text = data.rating_change.ToString();
            }
            else if (data.rating_change < 0)
            {
                down.gameObject.SetActive(true);
                down.text = (-1 * data.rating_change).ToString();
            }

            eventName.text = formatName(data);
        }

        private void clanStashInfo(GOClanLog data)
        {
            clanRating.gameObject.SetActive(false);
            stashData.gameObject.SetActive(true);
            // The stash amount is drawn by the reward panel as clan points, with the action colour
            // on each reward item's extra text.
            stashData.setRewards(new Game.Auxiliary.RecompenseHelper {
                                 clan_points = data.stash
                                 }, item => {
                                     item.additionalTextColor = GUIConstant.ColorAction;
                                 });
            eventInfo.SetActive(true);

            // Same arrow rule as for ratings: a stash_change of -20 puts 20 in down.
            if (data.stash_change > 0)
            {
                up.gameObject.SetActive(true);
                up.text = data.stash_change.ToString();
            }
            else if (data.stash_change < 0)
            {
                down.gameObject.SetActive(true);
                down.text = (-1 * data.stash_change).ToString();
            }

            eventName.text = formatName(data);
        }

        private void membersDataInfo(GOClanLog data)
        {
            clanRating.gameObject.SetActive(false);
            userInfo.SetActive(true);
            setUserInfo(data.memberInfo.user);
            eventName.gameObject.SetActive(false);

            string info;
            // Picks a localization key from the entry type. For promote and reduce it also depends
            // on the rank stored in the entry's member info. For example, a promote whose rank is
            // clan_first_assistant gives promote_to_assistant, and any rank other than leader or
            // first assistant gives promote_to_officer.
            switch (data.type)
            {
                case ClanLogType.kick:
                    info = "kick";
                    break;
                case ClanLogType.leave:
                    info = "leave";
                    break;
                case ClanLogType.join:
                    info = "join";
                    break;
                case ClanLogType.promote:
                    info = data.memberInfo.memberInfo.rank == ClanMemberRank.clan_leader ?
                            "promote_to_leader" :
                            data.memberInfo.memberInfo.rank == ClanMemberRank.clan_first_assistant ?
                            "promote_to_assistant" : "promote_to_officer";
                    break;
                case ClanLogType.reduce:
                    // Reduce maps first assistant and officer to their own keys and every other
                    // rank, leader included, to demote_to_member.
                    info = data.memberInfo.memberInfo.rank == ClanMemberRank.clan_first_assistant ?
                            "demote_to_assistant" :
                            data.memberInfo.memberInfo.rank == ClanMemberRank.clan_officer ?
                            "demote_to_officer" : "demote_to_member";
                    break;
                default:
                    info = string.Empty;
                    break;

            }
            guiLocalized.translate(info, this.info);

            // Promotions and joins get the action colour; kicks, leaves, reductions and unlisted
            // types get the warning colour.
            if (data.type == ClanLogType.promote || data.type == ClanLogType.join)
            {
                this.info.color = GUIConstant.ColorAction;
            }
            else
            {
                this.info.color = GUIConstant.ColorWarningAdditional;
            }
        }

        /// <summary>
        /// Builds the title for event-style entries. For event, boss, salary and war_start, the key
        /// is first translated into eventName, and that text is read back as a format template.
        /// Types not listed turn on no logo and return an empty string.
        /// </summary>
        private string formatName(GOClanLog data)
        {
            var name = string.Empty;
            switch (data.type)
            {
                case ClanLogType.@event:
                    eventLogo.SetActive(true);

                    // A positive range is passed as a second format argument. An event with range
                    // 3 formats the victory template with eventName and 3. A range of 0 or less
                    // uses the defeat template with the name only.
                    if (data.range > 0)
                    {
						guiLocalized.translate("event_victory", eventName);
                        name = string.Format(eventName.text, data.eventName, data.range);
                    }
                    else {
						guiLocalized.translate("event_defeat", eventName);
						name = string.Format(eventName.text, data.eventName);
                    }
                    break;
                case ClanLogType.boss:
                    bossLogo.SetActive(true);
                    guiLocalized.translate((data.range > 0) ? "boss_victory" : "boss_defeat", eventName);
                    name = string.Format(eventName.text, data.eventName);
                    break;
                case ClanLogType.salary:
					stashLogo.SetActive(true);
                    guiLocalized.translate("salary_up", eventName);
                    name = string.Format(eventName.text, data.eventName);
                    break;
                // War results show the enemy clan's avatar and name instead of a template; the
                // outcome text goes into additional_description.
                case ClanLogType.war_finish:
                    clanLogo.gameObject.SetActive(true);
                    clanLogo.updateAvatar(data.enemyClan.avatar);
                    name = data.enemyClan.name;
                    additional_description.gameObject.SetActive(true);

                    if (!data.isVictory)
                    {
                        guiLocalized.translate("win", additional_description);
                    }
                    else {
                        guiLocalized.translate("looser", additional_description);
                    }
                    break;
                case ClanLogType.war_start:
                    stashLogo.SetActive(true);
                    guiLocalized.translate("war_start", eventName);
                    name = string.Format(eventName.text, data.eventName);
					break;
			}
            return name;
        }
    }
}
