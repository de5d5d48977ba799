/*
 * Exposes the scene's player camera.
 */
using Game.Cameras;

namespace Game
{
    public interface ISceneObjects
    {
        IPlayerCamera playerCamera { get; }
    }
}
