/*
 * Shows the weekly quest label and hides it entirely while locked. It is coloured by whether the
 * quest is active and carries a localized title and current day. While on screen it shows icon,
 * background, title and day. Off screen, an active quest keeps its icon and shows the pointer
 * background instead. An inactive one off screen shows nothing.
 */
using Common;
using Data;
using Game.MapObjects.Data;
using GameGUI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.MapObjects.Labels
{
    /// <summary>
    /// Label of the weekly quest: its title and the day it is at; hidden while locked.
    /// </summary>
    public class Weekly : LabelWithPointer
    {
        [SerializeField]
        private Image _labelBackground;
        [SerializeField]
        private Text _weeklyName;
        [SerializeField]
        private Text _currentDay;

        private bool _isLocked;
        private bool _isActive;
        private LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

        public override void update(MapObject dataObj)
        {
            var weekly = (MapObjectWeekly)dataObj;
            _isLocked = weekly.state == MapObjectWeekly.State.Locked;
            _isActive = weekly.state == MapObjectWeekly.State.Active;
            // Only Locked deactivates the GameObject. Any other state keeps it visible, whether
            // active or not.
            gameObject.SetActive(!_isLocked);

            // Both the label and the pointer share one colour: ColorAction when active, otherwise
            // ColorPaltry.
            var color = _isActive ? GUIConstant.ColorAction : GUIConstant.ColorPaltry;
            colorizeLabel(_labelBackground, color);
            colorizeLabel(_pointerBackground, color);
            _weeklyName.text = _localization.instance.localizedOrKey(LocPath.RegionObjects.WeeklyName);
            // currentDay is used as a localization key. Null leaves the day text empty.
            _currentDay.text = weekly.currentDay == null ? string.Empty : _localization.instance.localizedOrKey(weekly.currentDay);
        }

        protected override bool visibleElements(Vector3 targetViewportPos, float fieldOfView)
        {
            // The base result is ignored. needShow is built only from this label's elements.
            base.visibleElements(targetViewportPos, fieldOfView);

            bool needShow = false;
            // An active quest keeps its icon even when off screen, so it can still be found.
            visible(_icon, isInScreenRange || _isActive, ref needShow);
            visible(_labelBackground, isInScreenRange, ref needShow);
            visible(_weeklyName, isInScreenRange, ref needShow);
            visible(_currentDay, isInScreenRange, ref needShow);
            // The pointer background appears only when off screen and active, the opposite of the
            // on-screen text.
            visible(_pointerBackground, !isInScreenRange && _isActive, ref needShow);
            return needShow;
        }
    }
}
