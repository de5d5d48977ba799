using System.Collections.Generic;
using UnityEngine;

namespace GameGUI
{
    /// <summary>
    /// Screen of a sea region: the map objects of its scene and its pools of pooled objects; the
    /// region presenter fills them from the region model.
    /// </summary>
    public class RegionScreen : GUIScreen
    {
        [SerializeField] private List<SceneObject> _sceneObjects = new List<SceneObject>();
        [SerializeField] private List<ObjectsPool> _sceneObjectsPool = new List<ObjectsPool>();

        public override bool isProfileButtonAvalible => true;

        public IEnumerable<SceneObject> sceneObjects { get { return _sceneObjects; } }
        public IEnumerable<ObjectsPool> sceneObjectsPool { get { return _sceneObjectsPool; } }
    }
}
