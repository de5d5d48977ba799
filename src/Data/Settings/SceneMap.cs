/*
 * Scene mapping data: SceneMap keys lists of MappedScene, and each MappedScene can nest further
 * scenes in scenes, which forms a tree.
 */
using System.Collections.Generic;
using Platform;
using Platform.Storage;

namespace Data.Settings {
    public class MappedScene {
        public string scene;
        public string logic;
        public string shared;
        public Dictionary<string, string> condition;
        public string selector;

        public List<MappedScene> scenes;

        public bool mergeEnvironment;
        public string[] parameters;
    }

    public class SceneMap {
        public Dictionary<string, List<MappedScene>> map;
    }
}
