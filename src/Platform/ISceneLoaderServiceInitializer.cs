/*
 * Registers SceneLoader as the ISceneLoader implementation in the IoC container passed in.
 */
using Core;
using UnityEngine;

namespace Platform
{
    public class ISceneLoaderServiceInitializer : IServiceInitializer
    {
        public void registerServices( IIoC ioc )
        {
            ioc.register<ISceneLoader, SceneLoader>();
        }
    }
}
