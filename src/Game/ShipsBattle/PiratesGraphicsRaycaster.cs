using UnityEngine.UI;

namespace Game.ShipsBattle
{
    /// <summary>
    /// The raycaster the ship scene puts on a cabin's canvas so its info widget takes clicks; it casts as
    /// the graphic raycaster does.
    /// </summary>
    public class PiratesGraphicsRaycaster : GraphicRaycaster
    {
    }
}
