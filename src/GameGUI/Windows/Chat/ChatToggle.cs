/*
 * A toggle for one room in the chat room menu. init stores the room type, id and ban info and
 * shows a profile view for private rooms or a localized title for clan and division rooms, placing
 * those first and second. It also renames the GameObject to the room id. Muting hides
 * notifications and shows a mute or block marker depending on the room type. changeToggle recolors
 * the name and, when switched on, raises onToggleOn.
 */
using System;
using Data;
using Data.GameObjects;
using Data.GameObjects.Chat;
using GameGUI.Notification;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.Chat
{
    public class ChatToggle : Toggle
    {
        public const string ClanLoc = "dialog/clan/title";
        public const string DivisionLoc = "clans/league/title";
        public const int DottWidth = 40;
        public const int MuteWidth = 50;
        public const int StatusIconWidth = 30;

        [SerializeField]
        private TextMeshProUGUI _name;
        
        [SerializeField]
        private ProfileView _profile;

        [SerializeField]
        private RectTransform _rectPanel;

        [SerializeField]
        private GameObject _mute;

        [SerializeField]
        private GameObject _block;

        protected Notification.NotifiableTarget _notifiable;
        
        private RoomType _type;
        private string _id;
        private int _countUpd;
        private bool _isMute;
        private BanInfo _banInfo;
        private bool _initNotif;

        protected LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

        public event Action<RoomType, string, BanInfo> onToggleOn;

        
        public string id 
        {
            get { return _id; }
        }

        public bool isMute
        {
            get { return _isMute; }
        }

        public RoomType type
        {
            get { return _type; }
        }

        public void init(RoomType type, string id, string personId, BanInfo banInfo)
        {
            _type = type;
            _id = id;
            _banInfo = banInfo;

            if (type == RoomType.@private)
            {
                _name.gameObject.SetActive(false);
                _profile.gameObject.SetActive(true);
                _profile.update(personId);
            }
            else if (type == RoomType.clan)
            {
                transform.SetSiblingIndex(0);
                _name.text = _localization.instance.localizedOrKey(ClanLoc);
            }
            else if (type == RoomType.division)
            {
                transform.SetSiblingIndex(1);
                _name.text = _localization.instance.localizedOrKey(DivisionLoc);
            }
            name = id;

            trySubscriveNotif();
        }

        /// <summary>
        /// strongMute forces the muted state; otherwise the state flips. Examples: unmuted becomes
        /// muted, muted becomes unmuted, and either becomes muted with strongMute. The nickname
        /// turns to the warning color when muted or when the profile is banned.
        /// </summary>
        public void muteChannel(bool strongMute = false)
        {
            _isMute = !_isMute || strongMute;

            if (_isMute)
                _notifiable.removeNotification();

            trySubscriveNotif();

            if (_type == RoomType.@private)
                _block.SetActive(_isMute);
            else
                _mute.SetActive(_isMute);

            _profile.updateNickColor(_isMute || _profile.profileStatus == ProfileStatus.banned ? GUIConstant.ColorWarningAdditional : GUIConstant.settings.primaryColors.info);
        }

        /// <summary>
        /// Unlike muteChannel, this always ends unmuted and always hides the block marker, then
        /// tries to resubscribe to notifications.
        /// </summary>
        public void unMuteFriend()
        {
            _isMute = false;
            trySubscriveNotif();
            
            _block.SetActive(false);

            _profile.updateNickColor(_isMute || _profile.profileStatus == ProfileStatus.banned ? GUIConstant.ColorWarningAdditional : GUIConstant.settings.primaryColors.info);
        }

        public void activateToogle()
        {
            isOn = true;
        }

        public void changeToggle()
        {
            // The active toggle uses black text, an inactive muted toggle the paltry color and any
            // other toggle white.
            _name.color = isOn ? Color.black : _isMute ? GUIConstant.settings.primaryColors.paltry : Color.white ;

            if(isOn && onToggleOn != null)
                onToggleOn(_type, _id, _banInfo);
        }      

        /// <summary>
        /// Subscribes to chat notifications for this room id only while unmuted and not selected;
        /// each such call replaces _notifiable with a new subscription.
        /// </summary>
        private void trySubscriveNotif()
        {
            if (!_initNotif && !_isMute && !isOn)
                _notifiable = GameGUI.Notification.NotificationUtils.notifyAboutMe(gameObject, id, new[] { GameGUI.Notification.NotificationType.Chat });
        }
    }
}
