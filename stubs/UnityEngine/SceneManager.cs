// Part of the engine stand-in (stubs/UnityEngine): scenes; a scene named N holds the placeholder prefab named N.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int _handle;
        internal Scene(int handle) { _handle = handle; }
        internal SceneManager.Data data { get { return SceneManager.find(_handle); } }
        public int handle { get { return _handle; } }
        public string name { get { return data?.name; } }
        public string path { get { return data == null ? null : "Assets/Scenes/" + data.name + ".unity"; } }
        public int buildIndex { get { return -1; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
        public bool IsValid() { return data != null; }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public GameObject[] GetRootGameObjects()
        {
            int h = _handle;
            return EngineLoop.worldObjects().Where(go => go._scene == h && go.transform.parent == null).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
        public bool Equals(Scene other) { return _handle == other._handle; }
        public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
        public override int GetHashCode() { return _handle; }
        public static bool operator ==(Scene a, Scene b) { return a._handle == b._handle; }
        public static bool operator !=(Scene a, Scene b) { return a._handle != b._handle; }
    }

    public static class SceneManager
    {
        internal class Data { public int handle; public string name; public bool loaded; }

        static readonly List<Data> _scenes = new List<Data>();
        static Data _dontDestroy;
        static int _active, _nextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        internal static Data find(int handle) { return handle == 0 ? null : _scenes.FirstOrDefault(s => s.handle == handle) ?? (_dontDestroy != null && _dontDestroy.handle == handle ? _dontDestroy : null); }
        internal static void reset() { _scenes.Clear(); _dontDestroy = null; _active = 0; }

        static Data create(string name)
        {
            var d = new Data { handle = ++_nextHandle, name = name };
            _scenes.Add(d);
            return d;
        }

        /// The active scene's handle; an empty scene is made when none is loaded yet.
        internal static int activeHandle()
        {
            if (find(_active) == null) { Data d = create("Untitled"); d.loaded = true; _active = d.handle; }
            return _active;
        }

        internal static int dontDestroyScene()
        {
            if (_dontDestroy == null) _dontDestroy = new Data { handle = ++_nextHandle, name = "DontDestroyOnLoad", loaded = true };
            return _dontDestroy.handle;
        }

        public static int sceneCount { get { return _scenes.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(_scenes[index].handle); }
        public static Scene GetActiveScene() { return new Scene(activeHandle()); }
        public static Scene GetSceneByName(string name) { Data d = _scenes.FirstOrDefault(s => s.name == name); return new Scene(d == null ? 0 : d.handle); }
        public static bool SetActiveScene(Scene scene)
        {
            Data d = find(scene.handle);
            if (d == null || !d.loaded || d == _dontDestroy) return false;
            _active = d.handle;
            return true;
        }

        // As in the engine, LoadScene completes at the start of the next frame.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineLoop.onNextFrame(() => load(sceneName, mode)); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation { progress = 0.9f };
            Action attempt = null;
            attempt = () => { if (op.allowSceneActivation) { load(sceneName, mode); op.finish(); } else EngineLoop.onNextFrame(attempt); };
            EngineLoop.onNextFrame(attempt);
            return op;
        }

        static void load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (Data old in _scenes.ToArray()) unload(old);
            Data d = create(sceneName);
            GameObject root = Placeholders.prefab(sceneName, null);
            root.enterWorld(d.handle);
            d.loaded = true;
            if (mode == LoadSceneMode.Single || find(_active) == null) _active = d.handle;
            sceneLoaded?.Invoke(new Scene(d.handle), mode);
        }

        static void unload(Data d)
        {
            foreach (GameObject go in new Scene(d.handle).GetRootGameObjects()) Object.destroyNow(go);
            d.loaded = false;
            _scenes.Remove(d);
            if (_active == d.handle) _active = _scenes.Count > 0 ? _scenes[0].handle : 0;
            sceneUnloaded?.Invoke(new Scene(d.handle));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            Data d = find(scene.handle);
            if (d == null || d == _dontDestroy || _scenes.Count < 2) return null;
            var op = new AsyncOperation();
            EngineLoop.onNextFrame(() => { if (_scenes.Contains(d)) unload(d); op.finish(); });
            return op;
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            Data d = find(GetSceneByName(sceneName).handle);
            if (d == null || _scenes.Count < 2) return false;
            unload(d);
            return true;
        }
    }
}
