/*
 * A join request row with accept and deny context menu items. SetData stores the request id, not
 * the user id. It shows the request status, turns off clicking and hides the line when the request
 * is not open, and locks actions for busy users or locked requests. Accept and deny raise
 * onStatusChangeClick with the id and true or false, then toggle the context menu.
 */
using Data.GameObjects.Clan;
using GameGUI.Widgets;
using System;
using TMPro;
using UnityEngine;

namespace GameGUI.Windows.Clan
{
    public class RequestElement : ClanPersonElement<GOClanRequest>
    {
        public event Action<string, bool> onStatusChangeClick;

        [SerializeField] private TextMeshProUGUI clanStatus;
        [SerializeField] private ContextMenuItem accept;
        [SerializeField] private ContextMenuItem deny;

        public override void Start()
        {
            base.Start();

            if (context == null)
            {
                return;
            }

            if (accept != null)
            {
                accept.onContextItemClick += acceptRequest;
            }

            if (deny != null)
            {
                deny.onContextItemClick += denyRequest;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if(context == null)
            {
                return;
            }

            accept.onContextItemClick -= acceptRequest;
            deny.onContextItemClick -= denyRequest;
        }

        public override void SetData(GOClanRequest data)
        {
            // If the user info is null, nothing happens at all and the row keeps what it showed
            // before.
            if(data.user.userInfo != null)
            {
                base.SetData(data);

                id = data.requestInfo.id;

                setUserInfo(data.user);

                // The status enum's name is used as the localization key.
                guiLocalized.translate(data.requestInfo.status.ToString(), clanStatus);

                if (data.requestInfo.status != RequestStatus.open)
                {
                    clickElement.onClick.RemoveAllListeners();
                    line.gameObject.SetActive(false);
                }

                if (context != null)
                {
                    if(data.user.userInfo.isBusy)
                    {
                        accept.lockContextMenu("clan_in_war");
                        deny.lockContextMenu("clan_in_war");
                    }
                    else if (data.isLock)
                    {
                        accept.lockContextMenu("request_accept_lock");
                    }
                    else
                    {
                        accept.unlockContextMenu();
                        deny.unlockContextMenu();
                    }
                }
            }
        }

        private void acceptRequest()
        {
            if (onStatusChangeClick != null)
            {
                onStatusChangeClick(id, true);
            }
            // Toggles the menu instead of closing it; RequestView also closes the last context
            // after forwarding the event.
            context.SetActive(!context.activeSelf);
        }

        private void denyRequest()
        {
            if (onStatusChangeClick != null)
            {
                onStatusChangeClick(id, false);
            }
            context.SetActive(!context.activeSelf);
        }
    }
}
