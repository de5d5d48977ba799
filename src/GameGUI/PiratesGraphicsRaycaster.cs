using UnityEngine.UI;

namespace GameGUI
{
    /// <summary>The game's raycaster for scene canvases (ship cabin widgets) that puts their graphics under the pointer.</summary>
    public class PiratesGraphicsRaycaster : GraphicRaycaster
    {
    }
}
