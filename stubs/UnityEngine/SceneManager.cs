// Part of the engine stand-in (stubs/UnityEngine): scenes; a scene named N holds the roots the host names for it
// (SceneManager.Roots), or else the placeholder prefab named N.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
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
        /// <summary>
        /// This path is always made from the scene's name under Assets/Scenes, unlike Unity, which
        /// gives the path of the scene asset that was actually loaded.
        /// </summary>
        public string path { get { return data == null ? null : "Assets/Scenes/" + data.name + ".unity"; } }
        /// <summary>
        /// The build index is always -1 in this stub, which Unity gives only to a scene that is not
        /// in the build settings; a listed scene there has its place in that list.
        /// </summary>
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

        /// Stand-in only: what each scene holds at its root, as the host says it (the game's scenes are not written).
        /// Scene name to entries "Type [name] [#tag] [!Other] [+Part] [field=value] [@x,y,z]": a blank placeholder object carrying
        /// the project's behaviour (or the engine's component) named Type, and the engine's component Part (a Canvas with
        /// its raycaster); it and what is under it hold no Other; the
        /// behaviour's field holds the value (a float or "x,y,z"), as set in the scene's Inspector. Its fields of the other roots' types, and its empty lists
        /// and arrays of them, refer to those roots, as the scene's Inspector would wire them.
        public static IDictionary<string, string[]> Roots { get; set; }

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

        /// Moves a root object (and what is under it) into another loaded scene, as out of DontDestroyOnLoad.
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (Object.alive(go) && go.transform.parent == null && scene.isLoaded) go.setScene(scene.handle);
        }

        // As in the engine, LoadScene completes at the start of the next frame.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineLoop.onNextFrame(() => load(sceneName, mode)); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Progress is fixed at 0.9 from the first frame in this stub, unlike Unity, where it
            // rises as the scene loads and stops at 0.9 while allowSceneActivation is false.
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
            foreach (GameObject root in roots(sceneName)) root.enterWorld(d.handle);
            d.loaded = true;
            if (mode == LoadSceneMode.Single || find(_active) == null) _active = d.handle;
            sceneLoaded?.Invoke(new Scene(d.handle), mode);
        }

        static IEnumerable<GameObject> roots(string sceneName)
        {
            string[] entries;
            if (Roots == null || !Roots.TryGetValue(sceneName, out entries)) return new[] { Placeholders.prefab(sceneName, null) };
            List<Component> made = entries.Select(root).ToList();
            foreach (Component c in made) wire(c, made);
            // A name "holder/name" puts the object under a blank holder of that name (one a name), as a model's parts.
            var holders = new Dictionary<string, GameObject>();
            foreach (Component c in made.Where(c => c.name.Contains('/')))
            {
                string[] path = c.name.Split('/');
                if (!holders.TryGetValue(path[0], out GameObject holder)) holders[path[0]] = holder = new GameObject(path[0], false, false);
                c.name = path[1];
                c.transform.SetParent(holder.transform, false);
            }
            return made.Select(c => c.gameObject).Where(go => go.transform.parent == null).Concat(holders.Values);
        }

        static Component root(string entry)
        {
            string[] parts = entry.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Type engine = typeof(Component).Assembly.GetType("UnityEngine." + parts[0]);
            GameObject go = engine != null ? new GameObject(parts[0], false, engine == typeof(RectTransform)) : Placeholders.prefab(parts[0], null);
            Component main = engine == null ? go._components.OfType<MonoBehaviour>().FirstOrDefault() : engine == typeof(RectTransform) ? go.transform : go.AddComponent(engine);
            if (main == null) throw new ArgumentException("no behaviour named " + parts[0]);
            foreach (string p in parts.Skip(1))
            {
                if (p.StartsWith("#")) go.tag = p.Substring(1);
                else if (p.StartsWith("!")) (go._without ??= new HashSet<string>()).Add(p.Substring(1));
                else if (p.StartsWith("+")) go.GetComponent(typeof(Component).Assembly.GetType("UnityEngine." + p.Substring(1)));
                else if (p.Contains("=")) inspect(main, p.Substring(0, p.IndexOf('=')), p.Substring(p.IndexOf('=') + 1));
                else if (p.StartsWith("@")) { float[] v = p.Substring(1).Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray(); go.transform.position = new Vector3(v[0], v[1], v[2]); }
                else go.name = p;
            }
            return main;
        }

        /// A value set in the scene's Inspector: the behaviour's field named field, a float or a Vector3 "x,y,z".
        static void inspect(Component main, string field, string value)
        {
            FieldInfo f = main.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
                ?? throw new ArgumentException("no field " + field + " in " + main.GetType().Name);
            float[] v = value.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            f.SetValue(main, f.FieldType == typeof(Vector3) ? (object)new Vector3(v[0], v[1], v[2]) : v[0]);
        }

        static void wire(Component owner, List<Component> made)
        {
            foreach (MonoBehaviour mb in owner.gameObject._components.OfType<MonoBehaviour>())
                for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Type ft = f.FieldType, et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                        Type wanted = et ?? ft;
                        if (!Cloner.serialized(f) || !typeof(Component).IsAssignableFrom(wanted) || wanted == typeof(Component) || wanted == typeof(Behaviour) || wanted == typeof(MonoBehaviour) || typeof(Transform).IsAssignableFrom(wanted)) continue;
                        Component[] found = made.Where(c => c != owner && wanted.IsInstanceOfType(c)).ToArray();
                        if (found.Length == 0) continue;
                        // Only what the placeholder gave (nothing, or blank children of the owner) is replaced.
                        object value = f.GetValue(mb);
                        IEnumerable<object> held = et == null ? new[] { value } : value as IEnumerable<object> ?? new object[0];
                        if (held.Any(x => x != null && !(x is Component c && c.transform.parent == mb.transform))) continue;
                        foreach (Component blank in held.OfType<Component>()) Object.destroyNow(blank.gameObject);
                        if (et == null) { f.SetValue(mb, found[0]); continue; }
                        Array a = Array.CreateInstance(et, found.Length);
                        Array.Copy(found, a, found.Length);
                        f.SetValue(mb, ft.IsArray ? a : Activator.CreateInstance(ft, a));
                    }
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
