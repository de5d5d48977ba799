namespace Game.Mission
{
    /// <summary>
    /// What a region keeps for the player between visits, saved locally: where the camera stood.
    /// </summary>
    public class MissionExtra
    {
        public Data.Position4D cameraPosition;
    }
}
