/*
 * A clan member row with a context menu to promote, demote or remove the member. SetData stores
 * the member's user id and rank, fills the profile and rank label, and decides which menu items
 * can be seen. When the member is busy in a war, each action is locked. Clicking a menu item
 * raises onChangeRankClick with the id, the stored rank and the direction, or raises
 * onDeleteMemberClick. Start subscribes to the menu items and OnDestroy unsubscribes; both do
 * nothing when the row has no context menu.
 */
using Data.GameObjects.Clan;
using GameGUI.Windows.Clan;
using GameGUI.Widgets;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
    public class MemberElement : ClanPersonElement<GOClanMember>
    {
        /// <summary>
        /// Arguments: member id, the rank when the data was set, and true to promote or false to
        /// demote.
        /// </summary>
        public event Action<string, ClanMemberRank, bool> onChangeRankClick;
        public event Action<string> onDeleteMemberClick;

        [SerializeField] private GameObject _empty;
        [SerializeField] private TextMeshProUGUI rankStr;
        [SerializeField] private ContextMenuItem reduceRank;
        [SerializeField] private ContextMenuItem promoteRank;
        [SerializeField] private ContextMenuItem delete;

        /// <summary>
        /// The rank copied in SetData and passed with rank change clicks, so listeners get the rank
        /// that was shown.
        /// </summary>
        private ClanMemberRank _itemRank;

        public override void Start()
        {
            base.Start();

            if (context == null)
            {
                return;
            }

            if (reduceRank != null)
            {
                reduceRank.onContextItemClick += reduceMemberRank;
            }

            if (promoteRank != null)
            {
                promoteRank.onContextItemClick += promoteMemberRank;
            }

            if (delete != null)
            {
                delete.onContextItemClick += deleteMember;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (context == null)
            {
                return;
            }

            if (reduceRank != null)
            {
                reduceRank.onContextItemClick -= reduceMemberRank;
            }

            if (promoteRank != null)
            {
                promoteRank.onContextItemClick -= promoteMemberRank;
            }

            if (delete != null)
            {
                delete.onContextItemClick -= deleteMember;
            }
        }

        public override void SetData(GOClanMember data)
        {
            base.SetData(data);

            // Must be set before updateContextVisible, which compares it with the player id.
            id = data.user.userId;
            _itemRank = data.memberInfo.rank;

            setUserInfo(data.user);
            setRank(data.memberInfo.rank);
            updateContextVisible(data.memberInfo.rank);
            setCustomback();

            if (_empty != null)
            {
                // The placeholder is active when the user is not locked, so the two are inverse.
                _empty.gameObject.SetActive(!data.user.userInfo.locked);
            }

            // Assumes all three menu items are set whenever a context menu exists, because they
            // are used here with no null check.
            if (context != null)
            {
                if (data.user.userInfo.isBusy)
                {
                    // A member busy in a clan war has all three actions locked with the same
                    // reason key.
                    reduceRank.lockContextMenu("clan_in_war");
                    promoteRank.lockContextMenu("clan_in_war");
                    delete.lockContextMenu("clan_in_war");
                }
                else
                {
                    reduceRank.unlockContextMenu();
                    promoteRank.unlockContextMenu();
                    delete.unlockContextMenu();
                }
            }
        }

        private void promoteMemberRank()
        {
            if (onChangeRankClick != null)
            {
                onChangeRankClick(id, _itemRank, true);
            }
        }

        private void reduceMemberRank()
        {
            if (onChangeRankClick != null)
            {
                onChangeRankClick(id, _itemRank, false);
            }
        }

        private void deleteMember()
        {
            if (onDeleteMemberClick != null)
            {
                onDeleteMemberClick(id);
            }
        }

        private void setRank(ClanMemberRank rank)
        {
            if(rank == ClanMemberRank.clan_leader)
            {
                guiLocalized.translate("leader", rankStr);
                rankStr.color = GUIConstant.LeaderRankColor;
            }
            else if(rank == ClanMemberRank.clan_first_assistant)
            {
                guiLocalized.translate("first_assistant", rankStr);
                rankStr.color = GUIConstant.AssistantRankColor;
            }
            else if(rank == ClanMemberRank.clan_officer)
            {
                guiLocalized.translate("officer", rankStr);
                // Officers use the second entry in DifficultyColors, not a colour just for that
                // rank.
                rankStr.color = GUIConstant.DifficultyColors[1];
            }
            else
            {
                guiLocalized.translate("member", rankStr);
                rankStr.color = GUIConstant.MemberRankColor;
            }
        }

        /// <summary>
        /// Works out menu labels and visibility from the member's rank and the viewer's rights in
        /// ClanGOHelper. Rows for other clans, or rows with no context menu, only hide the line.
        /// </summary>
        private void updateContextVisible(ClanMemberRank memberRank)
        {
            if (context != null && isMyClan)
            {
                // True when this row is the viewing player; that row never shows promote or
                // demote, and its delete item reads "leave".
                var playerCanUpdateRight = id == _playerId;
                var deleteLocKey = playerCanUpdateRight ? "leave" : "kick";
                guiLocalized.translate(deleteLocKey, delete.label);

                // Example: an officer row gets the label "first_assistant" for the next rank up; a
                // member row gets "officer".
                var promoteRankLocKey =
                    memberRank == ClanMemberRank.clan_first_assistant ? "leader" :
                    memberRank == ClanMemberRank.clan_officer ? "first_assistant" : "officer";
                // A first assistant drops to officer unless the officer limit is reached, in which
                // case the label reads "member".
                var reduceRankLocKey =
                    memberRank == ClanMemberRank.clan_first_assistant ? (ClanGOHelper.isPlayerClanOfficerLimit ? "member" : "officer") : "member";

                guiLocalized.translate(promoteRankLocKey, promoteRank.label);
                guiLocalized.translate(reduceRankLocKey, reduceRank.label);

                // Both start hidden, so leader rows and the player's own row keep them hidden.
                promoteRank.gameObject.SetActive(false);
                reduceRank.gameObject.SetActive(false);

                // Example: a viewer who can promote to officer, with the officer limit not
                // reached, sees "officer" on a member row and no demote item.
                if (memberRank == ClanMemberRank.clan_member && !playerCanUpdateRight)
                {
                    promoteRank.gameObject.SetActive( ClanGOHelper.PlayerRights.canPromoteToOfficer && !ClanGOHelper.isPlayerClanOfficerLimit);
                }
                if (memberRank == ClanMemberRank.clan_officer && !playerCanUpdateRight)
                {
                    promoteRank.gameObject.SetActive(ClanGOHelper.PlayerRights.canPromoteToAssistant && !ClanGOHelper.isPlayerClanFirstAssistantLimit);
                    reduceRank.gameObject.SetActive(ClanGOHelper.PlayerRights.canReduceToMember);
                }
                if (memberRank == ClanMemberRank.clan_first_assistant && !playerCanUpdateRight)
                {
                    promoteRank.gameObject.SetActive(ClanGOHelper.PlayerRights.canPromoteToLeader);
                    reduceRank.gameObject.SetActive(ClanGOHelper.PlayerRights.canReduceToOfficer);
                }

                // && binds tighter than ||, so this reads: own row, or a non-leader row when the
                // viewer may remove members.
                delete.gameObject.SetActive(
                    playerCanUpdateRight || 
                    memberRank != ClanMemberRank.clan_leader &&
                    ClanGOHelper.PlayerRights.canRemoveAllButTheLeader
                );

                // The row can be clicked, and shows its line, only if at least one action is
                // visible.
                var haveRights = promoteRank.gameObject.activeSelf || reduceRank.gameObject.activeSelf || delete.gameObject.activeSelf;

                contextClickable = haveRights;
                line.gameObject.SetActive(haveRights);
            }
            else if (line != null)
            {
                line.gameObject.SetActive(false);
            }
        }
    }
}
