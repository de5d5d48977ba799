/*
 * Declares a disposable handle that exposes one RecompenseHelper.
 */
using System;
using Game.Auxiliary;

namespace Server.Auxiliary {
    public interface IRecompenseHandle : IDisposable {
        RecompenseHelper recompense { get; }
    }
}
