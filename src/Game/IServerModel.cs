using System;

namespace Game
{
    /// <summary>
    /// A model fed by server events; the container disposes it when it drops it.
    /// </summary>
    public interface IServerModel : IDisposable
    {
    }
}
