namespace Game
{
    /// <summary>
    /// Keeps pooled objects across screen changes; GameController takes it and calls nothing on it.
    /// </summary>
    public interface IPoolObjectsSaver
    {
    }
}
