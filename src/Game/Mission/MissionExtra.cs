using Data;

namespace Game.Mission
{
    /// <summary>
    /// What the player left in a region: where the camera stood.
    /// </summary>
    public class MissionExtra
    {
        public Position4D cameraPosition;
    }
}
