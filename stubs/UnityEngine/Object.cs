// Part of the engine stand-in (stubs/UnityEngine): a plain replacement for Unity's object model.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52 }

    public partial class Object
    {
        static int _nextId;
        int _id = ++_nextId;
        string _name = "";
        internal bool _destroyed;
        internal bool _destroyPending;

        public virtual string name { get { return _name; } set { _name = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return _id; }
        internal Object shallowCopy() { var c = (Object)MemberwiseClone(); c._id = ++_nextId; c._destroyPending = false; return c; }

        internal static bool alive(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }
        public static implicit operator bool(Object o) { return alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool la = alive(a), lb = alive(b);
            if (!la || !lb) return la == lb;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !alive(this); }
        public override int GetHashCode() { return _id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Cloner.clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.clone(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.clone(original, null, false, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.clone(original, parent, false, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!alive(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            EngineLoop.scheduleDestroy(obj, t);
        }
        [Obsolete("use Object.Destroy instead.")]
        public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!alive(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            // allowDestroyingAssets is ignored, so this stub destroys whatever it is given. Unity
            // refuses to destroy an asset unless that flag is true, and logs an error instead.
            destroyNow(obj);
        }

        internal static void destroyNow(Object obj)
        {
            if (!alive(obj)) return;
            if (obj is GameObject go) go.destroyTree();
            else if (obj is Component c) c.destroyComponent();
            else { if (obj is ScriptableObject so) { Messages.call(so, "OnDisable"); Messages.call(so, "OnDestroy"); } obj._destroyed = true; }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (!alive(go)) return;
            // For a component, or for an object below the root, this stub moves the whole root
            // tree to the persistent scene. Unity accepts only root objects, or components on
            // them, and warns otherwise.
            go.transform.root.gameObject.setScene(SceneManagement.SceneManager.dontDestroyScene());
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject go in EngineLoop.worldObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (Component c in go._components)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) result.Add(c);
            }
            return result.ToArray();
        }
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject == null ? null : gameObject.transform; } }
        public override string name { get { return gameObject != null ? gameObject.name : base.name; } set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { gameObject.GetComponentsInChildren(includeInactive, result); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return gameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObject.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(methodName, parameter, options); }

        internal virtual void destroyComponent()
        {
            if (this is MonoBehaviour mb) mb.tearDown();
            gameObject?._components.Remove(this);
            _destroyed = true;
        }
    }

    public partial class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) mb.refreshEnabled();
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public partial class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Messages.call(so, "Awake");
            Messages.call(so, "OnEnable");
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public partial class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _inWorld;
        internal int _scene;
        /// Made by the stand-in as a blank prefab's part (or cloned from one): lookups on it answer what a real prefab would hold (see Placeholders).
        internal bool _placeholder;
        /// Component kinds that a scene's root and what is under it hold none of, as the scene's table says ("!Type").
        internal HashSet<string> _without;
        bool _activeSelf = true;

        public Transform transform { get; internal set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag below simply compares strings. In
        /// Unity, setting or comparing a tag that is not defined in the tag manager raises an
        /// error.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here, while Unity accepts only 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer { get; set; }
        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(_scene); } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool inWorld, bool rect = false)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            _components.Add(transform);
            if (inWorld) { _inWorld = true; _scene = SceneManagement.SceneManager.activeHandle(); EngineLoop.register(this); }
        }

        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy { get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool live { get { return _inWorld && !_destroyed && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            bool was = live;
            _activeSelf = value;
            if (!_inWorld) return;
            if (!was && live) activateTree();
            else if (was && !live) deactivateTree();
        }

        internal void activateTree()
        {
            if (!live) return;
            foreach (Component c in _components.ToArray())
                if (c is MonoBehaviour mb && alive(mb)) mb.wake();
            foreach (Transform child in transform.childList()) child.gameObject.activateTree();
        }

        internal void deactivateTree()
        {
            foreach (Transform child in transform.childList()) if (child.gameObject._activeSelf) child.gameObject.deactivateTree();
            foreach (Component c in _components.ToArray())
                if (c is MonoBehaviour mb) mb.sleep();
        }

        internal void enterWorld(int scene)
        {
            foreach (GameObject go in tree()) { go._inWorld = true; go._scene = scene; EngineLoop.register(go); }
            activateTree();
        }

        internal void setScene(int scene)
        {
            foreach (GameObject go in tree()) go._scene = scene;
        }

        internal IEnumerable<GameObject> tree()
        {
            yield return this;
            foreach (Transform child in transform.childList())
                foreach (GameObject go in child.gameObject.tree()) yield return go;
        }

        internal void destroyTree()
        {
            if (_destroyed) return;
            bool wasLive = live;
            // As in the engine, a behaviour's OnDestroy still finds its children's components.
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour mb) { if (wasLive) mb.sleep(); mb.tearDown(); }
            }
            foreach (Transform child in transform.childList()) child.gameObject.destroyTree();
            foreach (Component c in _components) c._destroyed = true;
            transform.detach();
            _destroyed = true;
            EngineLoop.unregister(this);
        }

        public Component AddComponent(Type componentType) { return addComponent(componentType, true); }
        internal Component addComponent(Type componentType, bool wake)
        {
            if (componentType == typeof(Transform)) return transform;
            if (componentType == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) transform.becomeRect();
                return transform;
            }
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && !t.IsAbstract && (t == typeof(RectTransform) ? !(transform is RectTransform) : find(t) == null)) AddComponent(t);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            _components.Add(c);
            if (wake && c is MonoBehaviour mb && live) mb.wake();
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return find(type) ?? (_placeholder ? Placeholders.part(this, type) : null); }
        internal Component find(Type type) { foreach (Component c in _components) if (type.IsInstanceOfType(c) && alive(c)) return c; return null; }
        public T[] GetComponents<T>() { return _components.Where(c => alive(c)).OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return _components.Where(c => alive(c) && type.IsInstanceOfType(c)).ToArray(); }

        IEnumerable<GameObject> below(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in transform.childList())
                foreach (GameObject go in child.gameObject.below(includeInactive)) yield return go;
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        /// As in the engine, the object itself is searched whether it is active or not; then its active children.
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T found = GetComponents<T>().FirstOrDefault();
            if (found == null) found = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
            return found != null || !_placeholder ? found : (T)(object)Placeholders.part(this, typeof(T));
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return below(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        IEnumerable<GameObject> above()
        {
            for (Transform t = transform; t != null; t = t.parent) yield return t.gameObject;
        }
        public T GetComponentInParent<T>()
        {
            T found = GetComponentsInParent<T>(false).FirstOrDefault();
            return found != null || !_placeholder || !activeInHierarchy ? found : (T)(object)Placeholders.part(this, typeof(T));
        }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return above().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray(); }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in EngineLoop.worldObjects())
                {
                    if (go.transform.parent != null || go.name != rootName || !go.activeInHierarchy) continue;
                    if (slash < 0) return go;
                    Transform t = activePath(go.transform, path.Substring(slash + 1).Split('/', StringSplitOptions.RemoveEmptyEntries), 0);
                    if (t != null) return t.gameObject;
                }
                return null;
            }
            return EngineLoop.worldObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
        /// <summary>The first active object along the path, past inactive ones of the same name.</summary>
        static Transform activePath(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t;
            foreach (Transform c in t.childList())
                if (c.name == parts[i] && c.gameObject.activeSelf)
                {
                    Transform found = activePath(c, parts, i + 1);
                    if (found != null) return found;
                }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        /// <summary>
        /// The tag is not checked here, so an unknown tag simply yields an empty array, while Unity
        /// throws a UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineLoop.worldObjects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray(); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Messages.send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (GameObject go in below(false).ToList()) any |= Messages.send(go, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
    }
}
