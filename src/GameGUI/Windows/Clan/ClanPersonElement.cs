/*
 * Adds "is this my clan" behaviour on top of a person list element. The flag is pushed to the
 * profile view so it shows the full or the short status, and for other clans any click listeners
 * are removed. setUserInfo with null shows an empty profile.
 */
using Data.GameObjects.Clan;
using UnityEngine;

namespace GameGUI.Windows.Clan
{
    public class ClanPersonElement<T> : PersonElement<T>
    {
        private bool _isMyClan = true;

        public bool isMyClan {
            get { return _isMyClan; }
            set
            {
                _isMyClan = value;
                // Applied right away only if the profile view already exists; Awake applies it
                // again later.
                updateIsMyClanValue();
            }
        }

        void Awake()
        {
            updateIsMyClanValue();
        }

        public override void SetData(T data)
        {
            base.SetData(data);

            if (!isMyClan)
            {
                // Elements from other clans end up with no click listeners on clickElement after
                // the base call.
                clickElement.onClick.RemoveAllListeners();
            }
        }

        public void setUserInfo(GOClanUserInfo user)
        {
            if (user != null)
            {
                setUserInfo(user.userId, user.userInfo);
            } 
            else
            {
                _profileView.setEmpty();
            }
        }

        private void updateIsMyClanValue()
        {
            if (_profileView != null)
            {
                _profileView.setShowFullStatus(isMyClan);
            }
        }
    }
}
