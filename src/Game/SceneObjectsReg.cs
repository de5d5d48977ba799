/*
 * Binds ISceneObjects to SceneObjects when services are registered.
 */
using Core;

namespace Game
{
    public class SceneObjectsReg : IServiceInitializer
    {
        public void registerServices(IIoC ioc)
        {
            ioc.register<ISceneObjects, SceneObjects>();
        }
    }
}
