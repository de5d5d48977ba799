/*
 * Builds a named ship object from a ship control object.
 */
using UnityEngine;

public interface IShipFactory
{
    GameObject createShip(GameObject shipControl, string shipName);
}
