/*
 * Calls `OnSpawn` or `OnUnspawn` on every IPoolable on the root and its descendants, inactive ones
 * included, so pooled objects can reset when taken from or returned to a pool.
 */
using UnityEngine;

namespace GameGUI.GuiPool
{
    public static class PoolableUtils
    {
        public static void NotifySpawn(GameObject root)
        {
            var poolables = root.GetComponentsInChildren<IPoolable>(true);
            foreach (var poolable in poolables)
                poolable.OnSpawn();
        }

        public static void NotifyUnspawn(GameObject root)
        {
            var poolables = root.GetComponentsInChildren<IPoolable>(true);
            foreach (var poolable in poolables)
                poolable.OnUnspawn();
        }
    }
}
