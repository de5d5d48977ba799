/*
 * Pairs a ship's scene object with its floating label; the presenter keeps one per user id.
 */
using UnityEngine;

namespace Game.ShipsBattle
{
  public class ShipRealtionLabel
  {
    public GameObject ship;
    public ShipBattleLabel label;

    public ShipRealtionLabel(GameObject ship, ShipBattleLabel label)
    {
      this.ship = ship;
      this.label = label;
    }
  }
}
