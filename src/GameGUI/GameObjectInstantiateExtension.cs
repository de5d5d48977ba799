using UnityEngine;

namespace GameGUI
{
    public static class GameObjectInstantiateExtension
    {
        /// <summary>
        /// A copy of the prefab under the parent, given as its component T.
        /// </summary>
        public static T InstantiateInParent<T>(this GameObject prefab, Transform parent, bool worldPositionStays = true) where T : Component
        {
            return Object.Instantiate(prefab, parent, worldPositionStays).GetComponent<T>();
        }
    }
}
