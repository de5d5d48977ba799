/*
 * Extends the ship label with a captain name taken from the PvP ship's data. It runs the base ship
 * update and visibility first. Then it adds the name text on top.
 */
using Game.MapObjects.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Game.MapObjects.Labels
{
    /// <summary>
    /// Label of another player's ship: the ship label with its captain's name.
    /// </summary>
    public class PvPShip : Ship
    {
        [SerializeField]
        private Text _captainName;

        public override void update(MapObject dataObj)
        {
            base.update(dataObj);
            var ship = (MapObjectPvPShip)dataObj;
            // The name is blank when either shipData level is null, so a ship without loaded data
            // shows no captain.
            _captainName.text = ship.shipData == null || ship.shipData.shipData == null ? string.Empty : ship.shipData.shipData.name;
        }

        protected override bool visibleElements(Vector3 targetViewportPos, float fieldOfView)
        {
            bool needShow = base.visibleElements(targetViewportPos, fieldOfView);
            // needShow already holds the base result, so the name only adds to it. It shows only
            // when on screen and _isActive is set.
            visible(_captainName, isInScreenRange && _isActive, ref needShow);
            return needShow;
        }
    }
}
