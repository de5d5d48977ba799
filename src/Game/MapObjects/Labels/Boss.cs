/*
 * Drives the on-map label for a boss. Awake shares one material across the backgrounds and routes
 * timer clicks to the label's click handler. update turns the boss state into cached flags,
 * colors, sprite, name and cooldown timer, and visibleElements combines those flags with the
 * screen-range state to toggle each element. update must run before the flags mean anything. When
 * the state changes between two update calls, update re-applies visibility using the last stored
 * viewport position and field of view.
 */
using UnityEngine;
using UnityEngine.UI;
using Common;
using UnityEngine.EventSystems;
using Game;
using Data;
using Game.MapObjects;
using Game.Mission;
using Game.MapObjects.Data;
using GameGUI;
using GameGUI.Notification;
using GameGUI.TauntMessage;

namespace Game.MapObjects.Labels
{
    public class Boss : LabelWithPointer
    {
        [SerializeField]
        private Image _labelBackground;

        [SerializeField]
        private Image _iconBackground;

        [SerializeField]
        private Sprite _bossSprite;

        [SerializeField]
        private Text _bossName;

        [SerializeField]
        private GameGUI.TimerRound _timer;

        /// <summary>
        /// Null until the first update, so the first call never triggers the visibility refresh.
        /// </summary>
        private MapObjectBoss.State? _lastState;
        private bool _isCompleted;
        private bool _isEnabled;
        private bool _isCooldown;
        private LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

        public override GameGUI.Notification.NotificationType? notificationType
        {
            get
            {
                return GameGUI.Notification.NotificationType.RegionBoss;
            }
        }

        void Awake()
        {
            Image[] images = { _labelBackground };

            Material sharedMaterial = labelMaterialInstance;

            _iconBackground.material = sharedMaterial;
            _timer.OnPointerClick += OnPointerClick;
            _timer.showBack(GUIConstant.ColorCooldown);

            foreach (Image item in images)
            {
                item.material = sharedMaterial;
            }

            _pointerBackground.material = labelMaterialInstance;
        }

        public override void update(MapObject dataObj)
        {
            MapObjectBoss objBoss = (MapObjectBoss)dataObj;
            MapObjectBoss.State state = objBoss.state;
            _isCompleted = (state == MapObjectBoss.State.Finished);
            _isEnabled = (state != MapObjectBoss.State.NotExisting);
            _isCooldown = (state == MapObjectBoss.State.Cooldown);

            // Finished is split by loose: a lost fight shows the warning color and a won one the
            // attention color. Inactive and any unlisted value fall through to the warning color.
            Color mainLabelColor =
                state == MapObjectBoss.State.NotExisting ? GUIConstant.ColorPaltry
                : state == MapObjectBoss.State.Available ? GUIConstant.ColorBoss
                    : state == MapObjectBoss.State.Active ? GUIConstant.ColorBoss
                    : state == MapObjectBoss.State.Finished ? (objBoss.loose ? GUIConstant.ColorWarning : GUIConstant.ColorAttention)
                        : state == MapObjectBoss.State.Cooldown ? GUIConstant.ColorCooldown
                        : GUIConstant.ColorWarning;
            colorizeShield(_iconBackground, mainLabelColor);

            Color secondaryLabelColor = GUIConstant.ColorBoss;
            colorizeLabel(_labelBackground, secondaryLabelColor);

            _icon.sprite = _bossSprite;

            // The timer is shown only during Cooldown and hidden in every other state.
            if (objBoss.state == MapObjectBoss.State.Cooldown)
            {
                _timer.showRemaining(objBoss.remainCooldownDuration, objBoss.cooldownDuration);
            }
            else
            {
                _timer.hide();
            }

            // The localization key comes from the GameObject's name, so renaming the object
            // changes which text is looked up.
            _bossName.text = _localization.instance.localizedOrKey(LocPath.RegionObjects.BossName(gameObject.name));

            // Without this call, a state change would keep the old element visibility until the
            // next camera-driven call.
            if (_lastState != null && _lastState.Value != objBoss.state)
            {
                visibleElements(_targetViewportPos, _lastFOV);
            }

            _lastState = objBoss.state;
        }

        override protected bool visibleElements(Vector3 targetViewportPos, float fieldOfView)
        {
            base.visibleElements(targetViewportPos, fieldOfView);

            // Close range is flagged when the field of view is below 23.
            _animatorPreserves.SetBool(_isInCloseRangeParameter, fieldOfView < 23f);

            bool needShow = false;

            // On screen and not cooling down, the icon follows whether the boss exists; otherwise
            // it shows only in pointer mode.
            visible(_icon, !_isCooldown && isInScreenRange ? _isEnabled : isPointerMode, ref needShow);
            visible(_labelBackground, _isEnabled && isInScreenRange, ref needShow);
            visible(_iconBackground, !_isCooldown && _isEnabled && isInScreenRange, ref needShow);
            // The pointer background appears only off screen, and only for an existing boss that
            // is neither finished nor cooling down.
            visible(_pointerBackground, !_isCompleted && !isInScreenRange && _isEnabled && !_isCooldown, ref needShow);
            visible(_bossName, isInScreenRange, ref needShow);
            visible(_timer, _isCooldown && isInScreenRange, ref needShow);

            return needShow;
        }
    }
}
