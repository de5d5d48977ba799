/*
 * One row in the clan candidates list: a user and an invite entry in its context menu. Start
 * subscribes the invite item, and SetData binds the user and locks or unlocks the invite. A click
 * raises onInviteClick with the user id stored in id.
 */
using Data.GameObjects;
using UnityEngine;
using System;
using Data.GameObjects.Clan;
using GameGUI;
using GameGUI.Widgets;
using UnityEngine.UI;

namespace GameGUI.Windows.Clan
{
    public class CandidateElement : ClanPersonElement<GOClanCandidates>
    {
        #region FIELDS

        [SerializeField] private ContextMenuItem       invite;

        
        public event Action<string>              onInviteClick;


        #endregion

        
        public override void Start()
        {
            base.Start();

            // Without a context menu the invite item is never subscribed, so onInviteClick cannot
            // fire.
            if (context == null)
                return;   
            
            if (invite != null)
            {
                invite.onContextItemClick += inviteUser;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            
            if (invite != null)
            {
                invite.onContextItemClick -= inviteUser;
            }
        }

        public override void SetData(GOClanCandidates data)
        {
            // A candidate with no userInfo is skipped entirely, and the row keeps showing whatever
            // it held before.
            if (data.user.userInfo != null)
            {
                base.SetData(data);
                id = data.user.userId;
                setUserInfo(data.user);
            

                if (context != null)
                {
                    // A busy user gets the invite entry locked with the clan_in_war key; any other
                    // user gets it unlocked.
                    if (data.user.userInfo.isBusy)
                    {
                        invite.lockContextMenu("clan_in_war");
                    }
                    else
                    {
                        invite.unlockContextMenu();
                    }
                }
            }
        }

        private void inviteUser()
        {
            onInviteClick?.Invoke(id);
        }

    }
}
