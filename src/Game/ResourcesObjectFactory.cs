using System;
using Platform;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game
{
    /// <summary>
    /// Makes instances of the hero, weapon and ship prefabs, which lie in a folder for each type
    /// (e.g. "Weapons/weapon_default").
    /// </summary>
    public class ResourcesObjectFactory : IResourcesObjectFactory
    {
        private const string LogTag = "ResourcesObjectFactory";

        private readonly ILog _log;
        private readonly IResourceManager _resourceManager;

        public ResourcesObjectFactory(ILog log, IResourceManager resourceManager)
        {
            _log = log;
            _resourceManager = resourceManager;
        }

        /// <summary>
        /// A new instance of the prefab, or null (logged) when there is no such prefab.
        /// </summary>
        public GameObject loadObject(ResourceType resourceType, string name)
        {
            return instantiate(_resourceManager.getResource<GameObject>(path(resourceType, name)), resourceType, name);
        }

        /// <summary>
        /// Gives a WaitForGameObject; the instance is made when the result is first read.
        /// </summary>
        public ICoroutineResult<GameObject> loadObjectAsync(ResourceType resourceType, string name)
        {
            var request = _resourceManager.getResourceAsync(path(resourceType, name));
            return new WaitForGameObject(request, prefab => instantiate(prefab as GameObject, resourceType, name));
        }

        private static string path(ResourceType resourceType, string name)
        {
            switch (resourceType)
            {
                case ResourceType.Hero: return "Heroes/" + name;
                case ResourceType.Weapon: return "Weapons/" + name;
                default: return "Ships/" + name;
            }
        }

        private GameObject instantiate(GameObject prefab, ResourceType resourceType, string name)
        {
            if (prefab == null)
            {
                _log.LogErrorFormat(LogTag, "No {0} prefab '{1}'", resourceType, name);
                return null;
            }
            var instance = Object.Instantiate(prefab);
            instance.name = prefab.name;
            return instance;
        }

        public class WaitForGameObject : ICoroutineResult<GameObject>
        {
            private readonly ICoroutineResult<object> _request;
            private readonly Func<object, GameObject> _make;
            private GameObject _result;
            private bool _made;

            /// <summary>
            /// Ready at once with the given object (null for nothing to load).
            /// </summary>
            public WaitForGameObject(GameObject result)
            {
                _result = result;
                _made = true;
            }

            public WaitForGameObject(ICoroutineResult<object> request, Func<object, GameObject> make)
            {
                _request = request;
                _make = make;
            }

            public bool ready
            {
                get { return _made || _request.ready; }
            }

            /// <summary>
            /// Null while not ready.
            /// </summary>
            public GameObject result
            {
                get
                {
                    if (!_made && _request.ready)
                    {
                        _result = _make(_request.result);
                        _made = true;
                    }
                    return _result;
                }
            }
        }
    }
}
