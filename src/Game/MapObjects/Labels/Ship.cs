/*
 * Labels a daily ship. update colours the shield by whether the ship is Active, and each frame the
 * icon and shield show only while the ship is within screen range.
 */
using Game.MapObjects.Data;
using GameGUI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.MapObjects.Labels
{
    /// <summary>
    /// Label of a daily ship: shown while the ship can be attacked, paltry while ships are locked.
    /// </summary>
    public class Ship : Label
    {
        [SerializeField]
        protected Image _shieldBackground;

        protected bool _isActive;

        public override void update(MapObject dataObj)
        {
            // The data must be a MapObjectShip; any other MapObject throws on this cast.
            var ship = (MapObjectShip)dataObj;
            _isActive = ship.state == MapObjectShip.State.Active;
            colorizeShield(_shieldBackground, _isActive ? GUIConstant.ColorAction : GUIConstant.ColorPaltry);
        }

        protected override bool visibleElements(Vector3 targetViewportPos, float fieldOfView)
        {
            base.visibleElements(targetViewportPos, fieldOfView);

            bool needShow = false;
            visible(_icon, isInScreenRange, ref needShow);
            visible(_shieldBackground, isInScreenRange, ref needShow);
            return needShow;
        }
    }
}
