/*
 * Loads GameObjects by resource type and name, either synchronously or through a coroutine result.
 */
using Common;
using UnityEngine;

namespace Game
{
    public interface IResourcesObjectFactory
    {
        GameObject loadObject(ResourceType resourceType, string name);

        ICoroutineResult<GameObject> loadObjectAsync(ResourceType resourceType, string name);
    }
}
