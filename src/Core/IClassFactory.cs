namespace Core
{
    /// <summary>
    /// Makes a new object on each create call.
    /// </summary>
    public interface IClassFactory
    {
        object create();
    }

    public interface IClassFactory<T> : IClassFactory where T : class
    {
    }
}

/// <summary>
/// A factory that fills the constructor of each new object from the container (SmartFactory).
/// </summary>
public interface ISmartFactory<T> : Core.IClassFactory<T> where T : class
{
}
