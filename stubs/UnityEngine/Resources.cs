// Part of the engine stand-in (stubs/UnityEngine): Resources, TextAsset, asset bundles, Caching and async operations.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(_bytes); } }
        public byte[] bytes { get { return _bytes; } }
        public override string ToString() { return text; }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool _done;
        public bool isDone { get { return _done; } }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void finish() { progress = 1f; _done = true; completed?.Invoke(this); }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object _asset;
        public Object asset { get { return _asset; } }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<(string, Type), Object> _cache = new Dictionary<(string, Type), Object>();

        internal static void reset() { _cache.Clear(); Placeholders.reset(); }

        static string file(string path)
        {
            string basePath = Path.Combine(EngineLoop.ResourcesPath, path);
            return TextExtensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (_cache.TryGetValue((path, systemTypeInstance), out Object hit) && Object.alive(hit)) return hit;
            string f = file(path);
            Object asset;
            if (f != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                asset = new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) };
            else asset = Placeholders.asset(path, systemTypeInstance);
            if (asset != null) _cache[(path, systemTypeInstance)] = asset;
            return asset;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(EngineLoop.ResourcesPath, path);
            if (!Directory.Exists(dir) || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(Path.ChangeExtension(Path.GetRelativePath(EngineLoop.ResourcesPath, f), null).Replace('\\', '/'), systemTypeInstance))
                .Where(a => a != null).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            EngineLoop.onNextFrame(() => { request._asset = Load(path, type); request.finish(); });
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            EngineLoop.onNextFrame(op.finish);
            return op;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var all = new List<Object>();
            var roots = EngineLoop.worldObjects().Concat(_cache.Values.OfType<GameObject>()).Concat(_cache.Values.OfType<Component>().Select(c => c.gameObject));
            foreach (GameObject go in roots.Distinct())
            {
                all.Add(go);
                all.AddRange(go._components);
            }
            all.AddRange(_cache.Values.Where(a => !(a is GameObject) && !(a is Component)));
            return all.Distinct().Where(o => Object.alive(o) && type.IsInstanceOfType(o)).ToArray();
        }
    }

    /// The blank stand-ins for assets that are not on disk (see PLAN: a prefab or scene named N).
    internal static class Placeholders
    {
        const int MaxDepth = 3;
        static readonly Dictionary<string, Type> _behaviours = new Dictionary<string, Type>();
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        internal static void reset() { _prefabs.Clear(); }

        static List<Type> _candidates;
        static int _assemblyCount;

        internal static Type behaviourNamed(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (_candidates == null || assemblies.Length != _assemblyCount)
            {
                _assemblyCount = assemblies.Length;
                _behaviours.Clear();
                _candidates = assemblies.Where(a => !a.IsDynamic).SelectMany(a =>
                {
                    try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                }).Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters).ToList();
            }
            if (_behaviours.TryGetValue(name, out Type found)) return found;
            found = _candidates.FirstOrDefault(t => t.Name == name) ?? _candidates.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            _behaviours[name] = found;
            return found;
        }

        static string lastSegment(string path)
        {
            string n = path.Replace('\\', '/');
            n = n.Substring(n.LastIndexOf('/') + 1);
            int dot = n.LastIndexOf('.');
            return dot > 0 ? n.Substring(0, dot) : n;
        }

        internal static Object asset(string path, Type type)
        {
            string name = lastSegment(path);
            if (type == typeof(TextAsset)) return null;
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Type wanted = typeof(Component).IsAssignableFrom(type) ? type : null;
                if (!_prefabs.TryGetValue(path, out GameObject go) || !Object.alive(go)) _prefabs[path] = go = prefab(name, wanted);
                else if (wanted != null && go.GetComponent(wanted) == null) addWanted(go, wanted);
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            Object blank = blankAsset(type);
            if (blank != null) blank.name = name;
            return blank;
        }

        internal static Object blankAsset(Type type, int depth = 0)
        {
            if (type.IsAbstract || type.ContainsGenericParameters) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) {
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                fill(so, null, depth);
                Messages.call(so, "Awake");
                Messages.call(so, "OnEnable");
                return so;
            }
            try { return (Object)Activator.CreateInstance(type, true); } catch (MissingMethodException) { return null; }
        }

        /// A template GameObject named N, outside the world, with the project's MonoBehaviour named N (and the wanted component).
        internal static GameObject prefab(string name, Type wanted)
        {
            var go = new GameObject(name, false, true);
            Type own = behaviourNamed(name);
            if (own != null) fill(go.AddComponent(own), go.transform, 0);
            if (wanted != null && go.GetComponent(wanted) == null) addWanted(go, wanted);
            return go;
        }

        static void addWanted(GameObject go, Type wanted)
        {
            if (wanted.IsAbstract || wanted.IsInterface) return;
            Component c = go.AddComponent(wanted);
            if (c is MonoBehaviour) fill(c, go.transform, 0);
        }

        /// Gives the serialized fields what the engine would deserialize: blank child objects for Component and
        /// GameObject fields (and their arrays and lists), empty arrays, lists and strings, new serializable objects.
        static void fill(Object mb, Transform owner, int depth)
        {
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !Cloner.serialized(f) || f.GetValue(mb) != null) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray)
                    {
                        Type et = ft.GetElementType();
                        object one = depth < MaxDepth ? blank(owner, f.Name + "0", et, depth) : null;
                        Array a = Array.CreateInstance(et, one == null ? 0 : 1);
                        if (one != null) a.SetValue(one, 0);
                        value = a;
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var list = (IList)Activator.CreateInstance(ft);
                        object one = depth < MaxDepth ? blank(owner, f.Name + "0", ft.GetGenericArguments()[0], depth) : null;
                        if (one != null) list.Add(one);
                        value = list;
                    }
                    else if (typeof(Object).IsAssignableFrom(ft)) value = depth < MaxDepth ? blank(owner, f.Name, ft, depth) : null;
                    else if (ft.IsClass && !ft.IsAbstract && (ft.IsDefined(typeof(SerializableAttribute), false) || ft.Assembly == typeof(Object).Assembly) && !typeof(Delegate).IsAssignableFrom(ft) && !typeof(IDictionary).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                        value = Activator.CreateInstance(ft);
                    if (value != null) f.SetValue(mb, value);
                }
            }
        }

        /// A blank child object (GameObject or component) for a field, or a blank asset for other engine objects.
        static object blank(Transform owner, string name, Type type, int depth)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type.IsInterface) return null;
                var child = new GameObject(name, false, true);
                if (owner != null) child.transform.SetParent(owner, false);
                if (type == typeof(GameObject)) return child;
                Component c = typeof(Transform).IsAssignableFrom(type) ? child.transform : child.AddComponent(type);
                if (c is MonoBehaviour) fill(c, child.transform, depth + 1);
                return c;
            }
            if (typeof(Object).IsAssignableFrom(type)) { Object a = blankAsset(type, depth + 1); if (a != null) a.name = name; return a; }
            return null;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object _asset;
        public Object asset { get { return _asset; } }
        public Object[] allAssets { get { return _asset == null ? new Object[0] : new[] { _asset }; } }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle _bundle;
        public AssetBundle assetBundle { get { return _bundle; } }
    }

    /// A bundle's assets are the blank placeholders; it knows no names of its own.
    public class AssetBundle : Object
    {
        readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();
        internal AssetBundle(string name) { this.name = name; }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            if (_destroyed) return null;
            if (!_loaded.TryGetValue((name, type), out Object a) || !alive(a)) _loaded[(name, type)] = a = Placeholders.asset(name, type);
            return a;
        }
        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var r = new AssetBundleRequest();
            EngineLoop.onNextFrame(() => { r._asset = LoadAsset(name, type); r.finish(); });
            return r;
        }
        public Object[] LoadAllAssets() { return _loaded.Values.Where(alive).ToArray(); }
        public string[] GetAllAssetNames() { return _loaded.Keys.Select(k => k.Item1).Distinct().ToArray(); }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object a in _loaded.Values) Object.destroyNow(a);
            _loaded.Clear();
            _destroyed = true;
        }
    }

    /// The bundle cache: versions a download put there, and the room they take.
    public static class Caching
    {
        static readonly HashSet<string> _cached = new HashSet<string>();
        public static bool ready { get { return true; } }
        public static int expirationDelay { get; set; } = 150 * 24 * 3600;
        public static long spaceOccupied { get; internal set; }
        public static bool IsVersionCached(string url, int version) { return _cached.Contains(url + "#" + version); }
        internal static void markCached(string url, int version, long size) { if (_cached.Add(url + "#" + version)) spaceOccupied += size; }
        public static bool CleanCache() { _cached.Clear(); spaceOccupied = 0; return true; }
    }
}
