namespace Game
{
    /// <summary>
    /// Keeps the state of the map's pooled objects (ships, chests) between region visits.
    /// </summary>
    public interface IPoolObjectsSaver
    {
    }
}
