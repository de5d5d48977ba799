/*
 * A list view of clan members that builds each row from a prefab and sends row events upward.
 * Create copies the current isMyClan and player id into the new row. It links the row to this
 * view's context menu handling and attaches handlers that raise this view's events and then close
 * the open context menu.
 */
using System;
using UnityEngine;
using Data.GameObjects.Clan;
using Common;

namespace GameGUI.Windows.Clan
{
    public class MemberView : UserView<MemberElement, GOClanMember>
    {
        public bool isMyClan;

        private bool _isPlayerAdminRole;
        private string _playerId;

        public event Action<string> onDeleteMemberClick;
        public event Action<string, ClanMemberRank, bool> onChangeRankClick;

        [SerializeField] private MemberElement _clanItemPrefab;

        private Carousel<GOClanMember> _carousel;

        public override ICarouselItem<GOClanMember> Create(RectTransform parent)
        {
            MemberElement item = _clanItemPrefab.gameObject.InstantiateInParent<MemberElement>(parent);
            // Copied when the row is created; changing isMyClan or playerId later does not reach
            // rows that already exist.
            item.isMyClan = isMyClan;
            item.playerId = _playerId;
            item.SetEnvironment(activateContext, deactivateLastContext);
            item.onDeleteMemberClick += (id) =>
                {
                    if (onDeleteMemberClick != null)
                    {
                        onDeleteMemberClick(id);
                    }
                    // Runs even with no subscriber, so the menu closes after any action.
                    deactivateLastContext();
                };
            item.onChangeRankClick += (id, currentRank, isUp) =>
                {
                    if (onChangeRankClick != null)
                    {
                        onChangeRankClick(id, currentRank, isUp);
                    }
                    deactivateLastContext();
                };
            // Keeps track of the row in the base class's element list.
            userElements.Add(item);
            return item;
        }

        public string playerId
        {
            set { _playerId = value; }
        }
    }
}
