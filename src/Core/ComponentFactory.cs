using UnityEngine;

namespace Core
{
    /// <summary>
    /// Makes a kept GameObject named after T and adds T to it, for services that are MonoBehaviours.
    /// </summary>
    public class ComponentFactory<Interface, T> : IClassFactory<Interface>
        where Interface : class
        where T : MonoBehaviour, Interface
    {
        public object create()
        {
            var go = new GameObject(typeof(T).Name);
            Object.DontDestroyOnLoad(go);
            return go.AddComponent<T>();
        }
    }
}
