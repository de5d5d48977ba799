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
            else if (f != null && typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
                asset = Placeholders.settings(File.ReadAllText(f), systemTypeInstance, Path.GetFileNameWithoutExtension(f));
            else asset = Placeholders.asset(path, systemTypeInstance);
            if (asset != null) _cache[(path, systemTypeInstance)] = asset;
            return asset;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(EngineLoop.ResourcesPath, path);
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return Placeholders.sheet(path, systemTypeInstance);
            if (!Directory.Exists(dir)) return new Object[0];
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

    /// The blank stand-ins for assets that are not on disk (a prefab or scene named N). Their objects are
    /// flagged placeholders (GameObject._placeholder, which Instantiate copies) and answer what a real prefab holds:
    /// - GetComponent/GetComponentInChildren/GetComponentInParent of a concrete component type that is missing gives a
    ///   blank one on the object asked (part). Not for a second behaviour of a project kind the object already holds
    ///   (a view is one view), nor the NotParts, whose presence the code tests as a state, nor a kind that a scene's
    ///   table says its object, and what is under it, holds none of ("!Type", e.g. map objects that are no ships).
    ///   Objects that code makes
    ///   itself answer null, as in the engine; the stand-in's own look-ups use GameObject.find, which supplies nothing.
    ///   A blank Canvas comes with its GraphicRaycaster, as a canvas whose buttons take touches holds one. An interface
    ///   of the project asked that way gives the one project behaviour that implements it (a list row's view), none
    ///   where several or none do.
    /// - Transform.Find of a missing name or path gives a blank child (child); NamedChildren are there from the start.
    /// - A plain field that the code reads and never sets holds what the prefab's Inspector gives it where InspectorValues
    ///   says so; other plain fields keep their defaults.
    /// - An engine UI part that a prefab wires to its own children holds a blank one: a slider's fill.
    /// - Serialized fields are filled as deep as the types reach; a type already being filled on the current path is
    ///   left unfilled there, which ends cycles.
    /// - A blank array or list (null or left empty by its initializer) holds BlankElements elements, settings objects keyed
    ///   by an enum one for each of its values, and a sprite sheet (LoadAll) SheetAssets assets: the code
    ///   indexes them by small numbers and enums, and the stand-in cannot know the real counts (its own choice). The lists
    ///   of OwnLists, which the code fills itself with what it makes, stay as the prefab saves them: empty.
    /// - A field whose name says it holds a prefab or template (TemplateWords) gets a template outside the world, as a
    ///   prefab asset is: only what the code instantiates from it runs; so does a field named in TemplateFields (the
    ///   item a list view copies, whose name does not say so). Other object fields get the owner's children, as a
    ///   scene's or prefab's own children are; so do the prefab fields of OwnTemplates, the owner's own children that the
    ///   code copies beside themselves (GUIUtils.dupe) or uses in place.
    /// - A behaviour whose handlers only its prefab's animation calls (ClipEvents) comes with that prefab's Animator, whose
    ///   default clip calls them at their times once the object is in the world.
    /// - An Animator field that Controllers names holds its prefab's controller, whose states follow each other at their
    ///   clips' ends.
    internal static class Placeholders
    {
        const int BlankElements = 8;
        const int SheetAssets = 16;
        static readonly string[] TemplateWords = { "prefab", "template" };
        static readonly HashSet<string> TemplateFields = new HashSet<string> { "ChatView/_chatMessage" };
        /// Prefab fields ("Behaviour/field") that hold a child of the owner: one the code copies beside itself, or uses in place.
        static readonly HashSet<string> OwnTemplates = new HashSet<string> { "TabPanel/_prefab", "ClanLadderWindow/_tabPabelPrefab", "GearStats/_attributePrefab",
            "HeroInfoWindow/_abilityPrefab", "HeroInfoWindow/_statPrefab", "DailyRewardListWindow/_dailyPrefab" };
        /// Serialized lists ("Behaviour/field") that the code fills with the rows it makes.
        static readonly HashSet<string> OwnLists = new HashSet<string> { "UserView`2/userElements" };
        /// Fields ("Behaviour/field") whose object the prefab saves hidden, where the code reads that state back (the gear
        /// window's suitable heroes, shown only in its inventory mode) or shows it only on a change (a chat tab's mute and
        /// block marks, shown once the room is muted).
        static readonly HashSet<string> HiddenFields = new HashSet<string> { "GearWindow/_heroesSuitableList", "ChatToggle/_mute", "ChatToggle/_block" };
        /// Components (and their kinds) whose presence is a state the code tests, not a part of a prefab: a running tween or
        /// GUI animation that the code adds itself, an image-effects camera, a portrait's experience bar that it adds once, a
        /// window (a prefab of its own that the GUI manager loads; a view asks for one to tell a window from a list row), an
        /// effect's part that the particle player moves out to the world (on a blank effect it would take the effect itself).
        static readonly HashSet<string> NotParts = new HashSet<string> { "iTween", "BaseAnimationComponent", "ImageEffects", "HeroPortraitExperience", "GUIDialog", "ParticlesToWorld" };
        /// Children that the code finds by walking a prefab's children by name (SceneUtils.findChild), which Transform.Find
        /// cannot answer: the object holding the behaviour named on the left (or its field, "Behaviour/field"), or the
        /// prefab of that name, holds them.
        static readonly Dictionary<string, string[]> NamedChildren = new Dictionary<string, string[]>
        {
            ["HeroController"] = new[] { "spine_1" }, ["ShopItem/_descriptionContainer"] = new[] { "Back" },
            ["HeroCollectionWindow"] = new[] { "Divider" }, ["BattlePrepareWindow"] = new[] { "Divider" }, ["SitesWindow"] = new[] { "Divider" },
            ["TournamentInfoWindow"] = new[] { "Divider" }, ["ClanQuestWindow"] = new[] { "Divider" }, ["BossListWindow"] = new[] { "Divider" },
            ["ProgressPanelEncounter"] = new[] { "Sphere", "ProgressTravel" }, ["BattlePrepareWindow/_weightButton"] = new[] { "TooltipAnchor" },
            ["HeroPortraitUpgradeReplace"] = new[] { "GlowOverlay", "EnhanceStar", "UpgradeArrow" },
            ["RewardItem"] = new[] { "Status" },
        };
        /// Plain values a prefab's Inspector sets: the component under the field on the left ("Behaviour/field") holds, in
        /// its field named first, the value second (an enum's member names as Enum.Parse reads them). Named "GUILocalized"
        /// first, the value is the localization key that the owner's GUILocalized lists for the field's object (its first item).
        static readonly Dictionary<string, (string, string)> InspectorValues = new Dictionary<string, (string, string)>
        {
            // The top bar's currency bar: each currency that GameGUI.Currency loads.
            ["StatsPanel/_currencyLayout"] = ("_type", "battle_points, autobattle_points, gold, premium, clan_points, tech_points"),
            // The reboot hint's label: the format that its countdown fills.
            ["RebootHint/_reconnectText"] = ("GUILocalized", "dialog/reboot_hint/text"),
            // The gear window's item name: the format that the item's id fills.
            ["GearWindow/_nameText"] = ("GUILocalized", "item/{0}/name"),
        };
        /// Values that a prefab sets and the code reads back: a label's text before the code writes it (parsed as a number),
        /// a camera's offset from what it looks at ("x,y,z"; a blank zero offset puts the camera on its target), an
        /// array's length where the code indexes it together with data of that length (the test battle's three heroes a
        /// side), a list's length where the prefab leaves it empty (a reward panel's type filters), the touches a carousel's
        /// hero portrait takes (those the prepare window handles): "Behaviour/field" to the value.
        static readonly Dictionary<string, string> PrefabValues = new Dictionary<string, string>
        {
            ["BattlePrepareWindow/_teamWeight"] = "0", ["CameraController/LocalOffset"] = "0,0,-20",
            ["TestBattleScene/playerHeroes"] = "3", ["TestBattleScene/enemyHeroes"] = "3",
            ["RewardPanel/showedTypes"] = "0", ["RewardPanel/dontShowedTypes"] = "0",
            ["HeroCarouselPortrait/clickableItem"] = "Click, DoubleClick, Hold", ["TacticIcon/interactable"] = "true",
        };
        /// Animation events of the clip that a prefab's own Animator plays from the start: "Behaviour" to the methods that
        /// the events call (named in the code, called by nothing in it) and their times in seconds. The times are the
        /// stand-in's choice; the real clip is prefab content.
        static readonly Dictionary<string, (string, float)[]> ClipEvents = new Dictionary<string, (string, float)[]>
        {
            // A notification popup slides in, stays a while, slides out and destroys itself.
            ["NotificationQueueItem"] = new[] { ("fireShown", 0.5f), ("fireDestroy", 8f) },
            // A rating change counts to its new value, shows it a while and destroys itself.
            ["RatingChange"] = new[] { ("applyComplete", 2f), ("hideComplete", 5f) },
        };
        /// Animators that a prefab's field holds with their controller: "Behaviour/field" to the controller's states in order,
        /// "name=seconds" each, each passing to the next at its clip's end. The lengths are the stand-in's choice; the real
        /// controller is prefab content. A reward panel flies for 2 s and then rests in Done, where its widget leaves.
        static readonly Dictionary<string, string> Controllers = new Dictionary<string, string>
        {
            ["RewardBlender/_rewardPanelAnimator"] = "Fly=2 Done=1",
        };
        /// Parts of a prefab that the code finds only by their kind (a battle shot's timeline, the camera's span and the
        /// events): the prefab at the path on the left holds a child a part, named as the behaviour it carries, with the
        /// values of its fields as the prefab's Inspector saves them ("field=value ..."). The values are the stand-in's
        /// choice; the real timeline is prefab content. A player's hit shows the gesture GestureTap and then the damage;
        /// an enemy's attack shows the damage; the tactics shot before a player's hit offers the tactics, whose time-out
        /// comes before the shot's end; the end shot (the end sequence's and its loop's) lasts as the winners' shot before
        /// the end window, so the loop behind the window plays it once each 5 s, not each frame; the selector shot (a QTE
        /// shot) shows the gesture GestureMultiSelect for its default time, after which the first target is picked.
        static readonly Dictionary<string, (string, string)[]> PrefabParts = new Dictionary<string, (string, string)[]>
        {
            ["BattleScenes/Shots/hit"] = new[] { ("ShowGestureGlobal", "Firetime=0.5 Duration=3 gestureName=GestureTap"), ("HeroDamage", "Firetime=3.5 Duration=0.5") },
            ["BattleScenes/Shots/attack"] = new[] { ("HeroDamage", "Firetime=1 Duration=1") },
            ["BattleScenes/Shots/tactics"] = new[] { ("CinemaShot", "Firetime=0 Duration=3"), ("ShowTactics", "Firetime=0.2 Duration=2.5") },
            ["BattleScenes/Shots/end"] = new[] { ("CinemaShot", "Firetime=0 Duration=5") },
            ["BattleScenes/Shots/select"] = new[] { ("ShowGestureGlobal", "Firetime=0.5 Duration=5 gestureName=GestureMultiSelect") },
        };
        /// Fields that a prefab wires to a component of the behaviour's own object, where the code also looks that component up
        /// on the object itself (a portrait's animator; the global canvas, which the code finds by its object's name and
        /// sorts over the scenes' canvases): "Behaviour/field" to null; or to a component on the object of another
        /// of its fields, named on the right (the keyboard's native edit box sits on its input field, whose text it edits).
        static readonly Dictionary<string, string> OwnFields = new Dictionary<string, string> { ["HeroPortrait/animator"] = null,
            ["GUICanvasGlobalContainer/_canvas"] = null, ["CustomKeyboard/testNativeEdit"] = "inputField" };
        /// Toggles that a prefab lays out as tabs (the kind on the left): each sits in a ToggleGroup on its parent, and its
        /// onValueChanged calls the handler on the right (the prefab's listener: named in the code, called by nothing in it).
        static readonly Dictionary<string, string> Tabs = new Dictionary<string, string> { ["ChatToggle"] = "changeToggle" };
        /// Behaviours (the kind on the left) whose object the prefab makes a button: its onClick calls the handler on the right
        /// (the prefab's listener: named in the code, called by nothing in it), a battle portrait's special ability.
        static readonly Dictionary<string, string> Buttons = new Dictionary<string, string> { ["BattlePortrait"] = "buttonClick" };
        /// Fields that the code shows and hides through their parent (field.transform.parent), which the prefab gives a holder
        /// of their own: "Behaviour/field" (an array's elements too, as a portrait's stars) sits under a blank child named
        /// field + "Holder"; or that the prefab puts under another of the behaviour's fields, where the code looks for what it
        /// copies beside them (the avatar window's groups under its portraits) or shows and hides them as its children (hero
        /// info's buttons in their rows, a taunt bubble's texts): "Behaviour/field" to that field's name, which is filled
        /// first. A held field is in place, never a template.
        static readonly Dictionary<string, string> HeldFields = new Dictionary<string, string> { ["BattleScreen/tacticsPlaceholder"] = null,
            ["ClanWindow/_clanSettingsBtn"] = null, ["BossListWindow/_availableBossList"] = null, ["BossListWindow/_unavailableBossList"] = null,
            ["ClanActivityView/_clanLogBtn"] = null, ["ShopItem/buyButton"] = null,
            ["ProfileAvatarWindow/_groupNamePrefab"] = "_portraits", ["ProfileAvatarWindow/_groupContainerPrefab"] = "_portraits",
            ["HeroPortraitStamina/_staminaPartPrefab"] = "_staminaContainer", ["TauntMessenger/_text"] = "_bubble", ["TauntMessenger/_userName"] = "_bubble",
            ["HeroPortrait/_levelText"] = null, ["HeroPortrait/_enhancementImages"] = null,
            ["HeroInfoWindow/_enhancePreviewButton"] = "_buttonsFirstContainer", ["HeroInfoWindow/_upgradePreviewButton"] = "_buttonsFirstContainer",
            ["HeroInfoWindow/_upgradeGearPreviewButton"] = "_buttonsFirstContainer", ["HeroInfoWindow/_skipRecoverPayElement"] = "_buttonsFirstContainer",
            ["HeroInfoWindow/_enhanceLockedButton"] = "_buttonsSecondContainer", ["HeroInfoWindow/_enhancePayElement"] = "_buttonsSecondContainer",
            ["HeroInfoWindow/_enhanceBattlePointsPayElement"] = "_buttonsSecondContainer", ["HeroInfoWindow/_upgradePayElement"] = "_buttonsSecondContainer",
            ["HeroInfoWindow/_upgradeGearPayElement"] = "_buttonsSecondContainer" };
        static readonly Dictionary<string, Type> _behaviours = new Dictionary<string, Type>();
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(string, Type), Object[]> _sheets = new Dictionary<(string, Type), Object[]>();
        static readonly HashSet<Type> _filling = new HashSet<Type>();
        internal static void reset() { _prefabs.Clear(); _sheets.Clear(); }

        static List<Type> _candidates;
        static int _assemblyCount;

        internal static Type behaviourNamed(string name)
        {
            loadCandidates();
            if (_behaviours.TryGetValue(name, out Type found)) return found;
            found = _candidates.FirstOrDefault(t => t.Name == name) ?? _candidates.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            _behaviours[name] = found;
            return found;
        }

        /// The one project behaviour that implements the project's interface, or null.
        static Type implementer(Type face)
        {
            if (face.Assembly == typeof(Object).Assembly) return null;
            loadCandidates();
            Type[] all = _candidates.Where(face.IsAssignableFrom).Take(2).ToArray();
            return all.Length == 1 ? all[0] : null;
        }

        static void loadCandidates()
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
        }

        static string lastSegment(string path)
        {
            string n = path.Replace('\\', '/');
            n = n.Substring(n.LastIndexOf('/') + 1);
            int dot = n.LastIndexOf('.');
            return dot > 0 ? n.Substring(0, dot) : n;
        }

        /// A settings asset (ScriptableObject) written under Resources as JSON of its serialized fields, as the engine
        /// deserializes the asset's YAML.
        internal static Object settings(string json, Type type, string name)
        {
            var so = (ScriptableObject)System.Text.Json.JsonSerializer.Deserialize(json, type, new System.Text.Json.JsonSerializerOptions { IncludeFields = true });
            so.name = name;
            Messages.call(so, "Awake");
            Messages.call(so, "OnEnable");
            return so;
        }

        internal static Object asset(string path, Type type)
        {
            string name = lastSegment(path);
            if (type == typeof(TextAsset)) return null;
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (!_prefabs.TryGetValue(path, out GameObject go) || !Object.alive(go)) addParts(_prefabs[path] = go = prefab(name, null), path);
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            Object blank = blankAsset(type);
            if (blank != null) blank.name = name;
            return blank;
        }

        /// A sprite sheet (or other assets loaded together) at path: SheetAssets blank assets named as the engine names a sheet's parts.
        internal static Object[] sheet(string path, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return new Object[0];
            if (!_sheets.TryGetValue((path, type), out Object[] all))
                _sheets[(path, type)] = all = Enumerable.Range(0, SheetAssets).Select(i => blank(null, lastSegment(path) + "_" + i, type, false)).OfType<Object>().ToArray();
            return all;
        }

        internal static Object blankAsset(Type type)
        {
            if (type.IsAbstract || type.ContainsGenericParameters) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) {
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                fill(so, null);
                Messages.call(so, "Awake");
                Messages.call(so, "OnEnable");
                return so;
            }
            try { return (Object)Activator.CreateInstance(type, true); } catch (MissingMethodException) { return null; }
        }

        /// A template GameObject named N, outside the world, with the project's MonoBehaviour named N (and the wanted component).
        internal static GameObject prefab(string name, Type wanted)
        {
            var go = new GameObject(name, false, true) { _placeholder = true };
            Type own = behaviourNamed(name);
            if (own != null) addPart(go, own);
            if (wanted != null) go.GetComponent(wanted);
            addNamed(go.transform, name);
            return go;
        }

        /// The blank component a placeholder answers for a missing type (null where a prefab would not hold one).
        internal static Component part(GameObject go, Type type)
        {
            if (type.IsInterface) type = implementer(type) ?? type;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters || go._destroyed) return null;
            for (Type t = type; t != null; t = t.BaseType) if (NotParts.Contains(t.Name) || without(go.transform, t.Name)) return null;
            foreach (Component c in go._components)
                for (Type t = type.BaseType; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    if (t.IsInstanceOfType(c)) return null;
            Component added = addPart(go, type);
            if (added is Canvas && go.GetComponents<UI.GraphicRaycaster>().Length == 0) addPart(go, typeof(UI.GraphicRaycaster));
            if (added is MonoBehaviour mb && go.live) mb.wake();
            return added;
        }

        /// True when the object or one above it is a scene's root that holds no kind named name ("!Type").
        static bool without(Transform t, string name)
        {
            for (; t != null; t = t.parent) if (t.gameObject._without?.Contains(name) == true) return true;
            return false;
        }

        static Component addPart(GameObject go, Type type)
        {
            Component c = go.addComponent(type, false);
            // A slider of a prefab always has its fill.
            if (c is UI.Slider slider) slider.fillRect = child(go.transform, "Fill", typeof(GameObject)).transform as RectTransform;
            if (c is MonoBehaviour) fill(c, go.transform);
            if (c is UI.Toggle tab && Tabs.TryGetValue(type.Name, out string handler))
            {
                tab.onValueChanged.AddListener(on => Messages.call(tab, handler));
                if (go.transform.parent != null) tab.group = go.transform.parent.gameObject.GetComponent<UI.ToggleGroup>();
            }
            if (c is MonoBehaviour && Buttons.TryGetValue(type.Name, out string click))
                ((UI.Button)go.addComponent(typeof(UI.Button), false)).onClick.AddPersistentListener(c, click);
            if (c is MonoBehaviour && ClipEvents.TryGetValue(type.Name, out (string method, float time)[] events))
            {
                var clip = new AnimationClip { name = type.Name, length = events.Max(e => e.time), events = events.Select(e => new AnimationEvent { functionName = e.method, time = e.time }).ToArray() };
                ((Animator)go.addComponent(typeof(Animator), false)).runtimeAnimatorController = new RuntimeAnimatorController { name = type.Name, animationClips = new[] { clip } };
            }
            return c;
        }

        /// Gives the prefab at path the parts that PrefabParts names for it.
        static void addParts(GameObject go, string path)
        {
            if (!PrefabParts.TryGetValue(path, out (string behaviour, string values)[] parts)) return;
            foreach ((string behaviour, string values) in parts)
            {
                Type type = behaviourNamed(behaviour);
                Component c = child(go.transform, behaviour, type).GetComponent(type);
                foreach (string[] v in values.Split(' ').Select(x => x.Split('=')))
                    type.GetField(v[0]).SetValue(c, parse(type.GetField(v[0]).FieldType, v[1]));
            }
        }

        /// A blank child named name under owner (none: a template outside the world), holding a blank component of type.
        internal static GameObject child(Transform owner, string name, Type type)
        {
            var go = new GameObject(name, false, owner == null || owner is RectTransform) { _placeholder = true };
            if (type != typeof(GameObject)) addPart(go, type);
            if (owner != null) go.transform.SetParent(owner, false);
            return go;
        }

        static void addNamed(Transform owner, string key)
        {
            if (owner != null && NamedChildren.TryGetValue(key, out string[] names))
                foreach (string n in names) if (owner.find(n, false) == null) child(owner, n, typeof(GameObject));
        }

        /// Gives the component under the field named by key the value that InspectorValues names for it.
        static void setValue(Component holder, string key)
        {
            if (holder == null || !InspectorValues.TryGetValue(key, out (string field, string value) v)) return;
            if (v.field == "GUILocalized") { localize(holder, v.value); return; }
            FieldInfo f = holder.GetType().GetField(v.field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            f.SetValue(holder, parse(f.FieldType, v.value));
        }

        /// The owner's GUILocalized lists the holder's object under the localization key path, in its first item.
        static void localize(Component holder, string path)
        {
            Component localized = holder.transform.parent.gameObject.GetComponent(behaviourNamed("GUILocalized"));
            object item = ((IList)localized.GetType().GetField("_localizedItems", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(localized))[0];
            item.GetType().GetField("target").SetValue(item, holder.gameObject);
            object first = ((IList)item.GetType().GetField("localizationPaths").GetValue(item))[0];
            first.GetType().GetField("value").SetValue(first, path);
        }

        /// A plain value as a prefab's Inspector writes it: a vector as "x,y,z", an enum by its member names, else a number or text.
        static object parse(Type type, string value)
        {
            var invariant = System.Globalization.CultureInfo.InvariantCulture;
            if (type == typeof(Vector3))
            {
                float[] xyz = value.Split(',').Select(x => float.Parse(x, invariant)).ToArray();
                return new Vector3(xyz[0], xyz[1], xyz[2]);
            }
            return type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type, invariant);
        }

        /// Gives the serialized fields what the engine would deserialize: blank children for Component and GameObject
        /// fields (templates for prefab fields), BlankElements elements for arrays and lists, empty strings, filled
        /// serializable objects.
        static void fill(object target, Transform owner)
        {
            Type type = target.GetType();
            if (!_filling.Add(type)) return;
            try
            {
                addNamed(owner, type.Name);
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).OrderBy(x => !HeldFields.ContainsValue(x.Name)))
                    {
                        string key = t.Name + "/" + f.Name;
                        PrefabValues.TryGetValue(key, out string preset);
                        if (preset != null && f.FieldType.IsValueType) f.SetValue(target, parse(f.FieldType, preset));
                        // The engine overwrites a field's initial value; an empty list or array is filled like a null one.
                        object initial = f.GetValue(target);
                        if (f.IsInitOnly || !Cloner.serialized(f) || (initial != null && !(initial is ICollection c && c.Count == 0 && !(initial is IDictionary)))) continue;
                        if (initial != null && OwnLists.Contains(key)) continue;
                        Type ft = f.FieldType;
                        bool template = (TemplateWords.Any(w => f.Name.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0) && !OwnTemplates.Contains(key) && !HeldFields.ContainsKey(key)) || TemplateFields.Contains(key);
                        Transform place = owner != null && HeldFields.TryGetValue(key, out string holder)
                            ? (holder == null ? null : owner.find(holder, false)) ?? child(owner, holder ?? f.Name + "Holder", typeof(GameObject)).transform : owner;
                        object value;
                        if (ft.IsArray)
                        {
                            Type et = ft.GetElementType();
                            int length = preset != null ? int.Parse(preset) : BlankElements;
                            Array a = Array.CreateInstance(et, length);
                            for (int i = 0; i < length; i++) a.SetValue(keyed(blank(place, f.Name + i, et, template), i), i);
                            value = a;
                        }
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        {
                            var list = (IList)Activator.CreateInstance(ft);
                            int count = preset != null ? int.Parse(preset) : BlankElements;
                            for (int i = 0; i < count; i++) list.Add(keyed(blank(owner, f.Name + i, ft.GetGenericArguments()[0], template), i));
                            value = list;
                        }
                        else if (owner != null && OwnFields.TryGetValue(key, out string on)) value = (on == null ? owner : owner.find(on, false)).gameObject.GetComponent(ft);
                        else value = ft.IsValueType ? null : blank(place, f.Name, ft, template);
                        if (value != null) f.SetValue(target, value);
                        if (HiddenFields.Contains(key)) ((value as Component)?.gameObject ?? value as GameObject)?.SetActive(false);
                        if (value is UI.Text text && preset != null) text.text = preset;
                        addNamed((value as GameObject)?.transform ?? (value as Component)?.transform, type.Name + "/" + f.Name);
                        setValue(value as Component, type.Name + "/" + f.Name);
                        if (value is Animator animator && Controllers.TryGetValue(key, out string states))
                            animator.runtimeAnimatorController = new RuntimeAnimatorController { name = f.Name, animationClips = states.Split(' ')
                                .Select(x => x.Split('=')).Select(v => new AnimationClip { name = v[0], length = (float)parse(typeof(float), v[1]) }).ToArray() };
                    }
                }
            }
            finally { _filling.Remove(type); }
        }

        /// Element i of a blank list of serializable settings: its first enum field holds the enum's i-th value, so a list
        /// that the code searches by an enum (one entry a mode) holds each.
        static object keyed(object element, int i)
        {
            FieldInfo key = element == null || element is Object || element.GetType().IsValueType ? null : element.GetType().GetFields().FirstOrDefault(f => f.FieldType.IsEnum);
            if (key != null) { Array values = Enum.GetValues(key.FieldType); key.SetValue(element, values.GetValue(i % values.Length)); }
            return element;
        }

        /// A blank value of type for a field or element: a child object (GameObject or component), a blank asset, an
        /// empty string, a filled serializable object, or the default.
        static object blank(Transform owner, string name, Type type, bool template)
        {
            if (type == typeof(string)) return "";
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type.IsInterface) return null;
                GameObject go = child(template ? null : owner, name, type);
                return type == typeof(GameObject) ? (object)go : go.find(type);
            }
            if (typeof(Object).IsAssignableFrom(type)) { Object a = blankAsset(type); if (a != null) a.name = name; return a; }
            if (type.IsClass && !type.IsAbstract && (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(Object).Assembly) && !typeof(Delegate).IsAssignableFrom(type) && !typeof(IDictionary).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object inst = Activator.CreateInstance(type);
                if (type.Assembly != typeof(Object).Assembly) fill(inst, owner);
                return inst;
            }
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
