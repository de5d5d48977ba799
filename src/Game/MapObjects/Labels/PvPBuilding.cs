/*
 * Drives the on-map label for a PvP building. Awake gives the label, icon and pointer backgrounds
 * one shared material, and Start attaches a taunt messenger to the icon background for the
 * building id. update colors the label, picks the icon and name, and keeps the messenger's source
 * id current. visibleElements toggles elements by screen range and lock state and always returns
 * true.
 */
using Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Data;
using Game.MapObjects;
using Game.MapObjects.Data;
using GameGUI;
using GameGUI.Notification;
using GameGUI.TauntMessage;

namespace Game.MapObjects.Labels
{
    public class PvPBuilding : LabelWithPointer
    {
        [SerializeField]
        private Image _labelBackground;

        [SerializeField]
        private Image _iconBackground;

        [SerializeField]
        private Text _buildingName;

        [SerializeField]
        private Sprite _rewardSprite;

        [SerializeField]
        private Sprite _ownerSprite;

        [SerializeField]
        private Sprite _notOwnerSprite;

        bool _isLocked;
        /// <summary>
        /// Holds the id from the latest update, so a messenger created later in Start uses the id
        /// known at that time.
        /// </summary>
        string _realBuildingId;
        TauntMessenger _messenger;
        private LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

        public override GameGUI.Notification.NotificationType? notificationType
        {
            get
            {
                return GameGUI.Notification.NotificationType.PvPBuildingNew;
            }
        }

        void Awake()
        {
            Image[] images = { _labelBackground, _iconBackground };

            Material sharedMaterial = labelMaterialInstance;

            _pointerBackground.material = sharedMaterial;

            foreach (Image item in images)
            {
                item.material = sharedMaterial;
            }
        }

        override protected void Start()
        {
            base.Start();
            _messenger = TauntMessenger.append(_iconBackground, MessageSource.Building, _realBuildingId);
        }

        public override void update(MapObject dataObj)
        {
            MapObjectPvPBuilding pvpBuilding = (MapObjectPvPBuilding)dataObj;
            _isLocked = (pvpBuilding.state == MapObjectPvPBuilding.State.Locked);
            _realBuildingId = pvpBuilding.id;
            // The messenger exists only after Start, so earlier updates just store the id for
            // Start to use.
            if (_messenger != null)
            {
                _messenger.changeSourceId(pvpBuilding.id);
            }

            // A pending reward outranks ownership: locked is muted, reward is attention, owned is
            // info, and Active or Free buildings get the warning color.
            Color mainLabelColor = _isLocked ? GUIConstant.ColorPaltry : pvpBuilding.hasReward ? GUIConstant.ColorAttention : pvpBuilding.state == MapObjectPvPBuilding.State.UserIsOwner ? GUIConstant.ColorInfo : GUIConstant.ColorWarning;

            Color secondaryLabelColor = _isLocked ? GUIConstant.ColorPaltry : GUIConstant.ColorInfo;

            colorizeLabel(_labelBackground, secondaryLabelColor);
            colorizeLabel(_pointerBackground, secondaryLabelColor);
            colorizeShield(_iconBackground, mainLabelColor);

            // The sprite follows the same priority: reward first, then owner, otherwise the
            // not-owner sprite.
            _icon.sprite = pvpBuilding.hasReward ? _rewardSprite : pvpBuilding.state == MapObjectPvPBuilding.State.UserIsOwner ? _ownerSprite : _notOwnerSprite;
            _buildingName.text = _localization.instance.localizedOrKey(LocPath.RegionObjects.PvpBuildingName(gameObject.name));
        }

        override protected bool visibleElements(Vector3 targetViewportPos, float fieldOfView)
        {
            base.visibleElements(targetViewportPos, fieldOfView);

            _animatorPreserves.SetBool(_isInCloseRangeParameter, fieldOfView < 23f);

            _labelBackground.gameObject.SetActive(isInScreenRange);
            _iconBackground.gameObject.SetActive(isInScreenRange);
            _pointerBackground.gameObject.SetActive(!isInScreenRange && !_isLocked);
            _buildingName.gameObject.SetActive(isInScreenRange);

            // _messenger is created in Start, so this relies on Start having run before the first
            // visibility pass; taunts show only for unlocked buildings on screen.
            _messenger.canShow = !_isLocked && isInScreenRange;

            return true;
        }
    }
}
