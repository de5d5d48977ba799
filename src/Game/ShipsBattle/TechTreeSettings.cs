/*
 * Defines the TechTreeSettings asset read by TechTreeRegionPresenter: scenes keyed by ship ident,
 * each holding rooms with candidate hero animations and spawn poses, plus per-cabin buff entries
 * naming the outline and deck objects attached to a cabin overlay.
 */
using UnityEngine;

namespace Game.ShipsBattle
{

    [CreateAssetMenu(menuName = "Settings/TechTreeSettings")]
    public class TechTreeSettings : ScriptableObject
    {
        public SceneInfo[] scenes;
    }

    [System.Serializable]
    public class SceneInfo
    {
        /// <summary>
        /// Matched against the tech tree ident in updateScene.
        /// </summary>
        public string name;
        public RoomAnimParameters[] roomParameters;
        public BuffsParameters[] buffsParameters;
    }

    [System.Serializable]
    public class RoomAnimParameters
    {
        public string name;
        public AnimationParameters[] animations;
    }


    [System.Serializable]
    public class AnimationParameters
    {
        public string name;
        public Vector3 heroSpawn;
        public Vector3 heroSpawnRotation;
    }

    [System.Serializable]
    public class BuffsParameters
    {
        /// <summary>
        /// Must equal the cabin GameObject's name for updateCabinsUI to find this entry.
        /// </summary>
        public string name;
        public string outlineName;
        public string deckName;
    }

}
