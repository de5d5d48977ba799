// Part of the engine stand-in (stubs/UnityEngine): the player loop the host drives, Time, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float _until;
        public WaitForSecondsRealtime(float time) { _until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal string _methodName;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        Func<bool> _ready;
        internal bool endOfFrame, done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; _stack.Push(routine); }

        internal void stop() { done = true; }
        internal bool ready { get { return !endOfFrame && (_ready == null || _ready()); } }

        /// Runs until the next yield that waits; marks done when the routine ends.
        internal void step()
        {
            _ready = null;
            endOfFrame = false;
            while (!done)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (done) return;
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) done = true;
                    continue;
                }
                object current = top.Current;
                int frame = Time.frameCount;
                switch (current)
                {
                    case null: _ready = () => Time.frameCount > frame; return;
                    case WaitForEndOfFrame _: endOfFrame = true; return;
                    case WaitForSeconds w: float at = Time.time + w._seconds; _ready = () => Time.frameCount > frame && Time.time >= at; return;
                    case Coroutine c: _ready = () => c.done; return;
                    case AsyncOperation op: _ready = () => op.isDone; return;
                    case IEnumerator nested: _stack.Push(nested); continue;
                    default: _ready = () => Time.frameCount > frame; return;
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// realtimeSinceStartup is only the sum of the deltas the host passed to RunFrame, not
        /// wall-clock time as in Unity. So WaitForSecondsRealtime waits on host frames, not on real
        /// seconds.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    /// Stand-in only: the player loop. The host sets the folders, loads the first scene and calls RunFrame.
    public static class EngineLoop
    {
        class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        static readonly List<GameObject> _world = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<Animator> _animators = new List<Animator>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Invocation> _invokes = new List<Invocation>();
        static readonly List<(Object obj, float at)> _destroys = new List<(Object, float)>();
        static readonly List<Action> _nextFrame = new List<Action>();

        /// Folder that Resources.Load reads (default: "Resources" beside the running assembly).
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string PersistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string StreamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string DataPath { get; set; } = AppContext.BaseDirectory;
        public static string Version { get; set; } = "1.0";
        /// <summary>
        /// The screen size and version are fixed defaults (1920 by 1080, "1.0") unless the host
        /// sets them. Unity reports the real display or window size and the version from player
        /// settings.
        /// </summary>
        public static int ScreenWidth { get; set; } = 1920;
        public static int ScreenHeight { get; set; } = 1080;
        /// Set by Application.Quit; the host ends its loop when it sees it.
        public static bool QuitRequested { get; internal set; }

        internal static void register(GameObject go) { if (!_world.Contains(go)) _world.Add(go); }
        internal static void unregister(GameObject go) { _world.Remove(go); }
        internal static List<GameObject> worldObjects() { return _world.ToList(); }
        internal static void addBehaviour(MonoBehaviour mb) { _behaviours.Add(mb); }
        internal static void addAnimator(Animator a) { _animators.Add(a); }
        internal static void onNextFrame(Action a) { _nextFrame.Add(a); }

        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var c = new Coroutine(owner, routine) { _methodName = method };
            _coroutines.Add(c);
            c.step();
            return c;
        }
        internal static void stopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in _coroutines) if (c.owner == (object)owner && (match == null || match(c))) c.stop();
        }

        internal static void invoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            _invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        }
        internal static void cancelInvoke(MonoBehaviour owner, string method) { _invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method)); }
        internal static bool isInvoking(MonoBehaviour owner, string method) { return _invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method)); }

        internal static void scheduleDestroy(Object obj, float delay)
        {
            if (delay <= 0 && obj._destroyPending) return;
            if (delay <= 0) obj._destroyPending = true;
            _destroys.Add((obj, Time.time + delay));
        }

        static void each(string message, bool started)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
                if (!mb._destroyed && mb._started == started && mb.isActiveAndEnabled && Messages.has(mb, message)) Messages.call(mb, message);
        }

        /// Runs one frame: Start, FixedUpdate, Update, Invoke, coroutines, animators, LateUpdate, end-of-frame coroutines, then destroys.
        public static void RunFrame(float deltaSeconds)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaSeconds;
            Time.unscaledTime += deltaSeconds;
            // deltaTime is the host's delta times timeScale, with no upper limit. Unity also caps
            // it with Time.maximumDeltaTime, so a long host frame here gives a longer step than
            // the player would.
            Time.deltaTime = deltaSeconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.beginFrame();
            Action[] pending = _nextFrame.ToArray();
            _nextFrame.Clear();
            foreach (Action a in pending) a();
            _behaviours.RemoveAll(mb => mb._destroyed);
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb._destroyed || mb._started || !mb.isActiveAndEnabled) continue;
                mb._started = true;
                Messages.call(mb, "Start");
            }
            // FixedUpdate is sent exactly once per frame, just before Update, with no fixed
            // timestep. Unity runs it zero or several times a frame at Time.fixedDeltaTime.
            each("FixedUpdate", true);
            each("Update", true);
            foreach (Invocation i in _invokes.ToArray())
            {
                if (!_invokes.Contains(i) || Time.time < i.at) continue;
                if (!Object.alive(i.owner)) { _invokes.Remove(i); continue; }
                if (i.repeat > 0) i.at += i.repeat; else _invokes.Remove(i);
                if (i.owner.isActiveAndEnabled || i.repeat <= 0) Messages.call(i.owner, i.method);
            }
            stepCoroutines(false);
            _animators.RemoveAll(a => a._destroyed);
            foreach (Animator a in _animators.ToArray()) a.step();
            each("LateUpdate", true);
            stepCoroutines(true);
            foreach (var d in _destroys.ToArray())
            {
                if (d.at > Time.time) continue;
                _destroys.Remove(d);
                Object.destroyNow(d.obj);
            }
        }

        static void stepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.done || c.endOfFrame != endOfFrame) continue;
                if (!Object.alive(c.owner)) { c.stop(); continue; }
                if (endOfFrame || c.ready) c.step();
            }
            _coroutines.RemoveAll(c => c.done);
        }

        /// Sends OnApplicationPause(paused) to every live behaviour, as the player does when the app goes to the background.
        public static void SetPaused(bool paused)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray()) if (!mb._destroyed && mb.gameObject.live) Messages.call(mb, "OnApplicationPause", paused);
        }

        internal static void quit()
        {
            QuitRequested = true;
            foreach (MonoBehaviour mb in _behaviours.ToArray()) if (!mb._destroyed && mb.gameObject.live) Messages.call(mb, "OnApplicationQuit");
        }

        /// The host's touch and keys: they count as pressed or released in the next frame run.
        public static void SetMouse(Vector3 position) { Input.mousePosition = position; }
        public static void PressMouse(int button) { Input._held.Add(button); Input._downQueued.Add(button); }
        public static void ReleaseMouse(int button) { Input._held.Remove(button); Input._upQueued.Add(button); }
        public static void PressKey(KeyCode key) { Input._keysHeld.Add(key); Input._keysQueued.Add(key); }
        public static void ReleaseKey(KeyCode key) { Input._keysHeld.Remove(key); }
        public static void SetTouches(params Touch[] touches) { Input._touches = touches ?? new Touch[0]; }

        /// A touch on the object: the press (and the finger, and the mouse, at the centre of the object's rect) is seen in Input
        /// for one frame (which frame runs), then the finger lifts and the click lands, as pointer events to the handlers of the
        /// topmost raycast target there (the object, unless a full-screen one such as a blocker is drawn over it) and its parents'.
        public static void Touch(GameObject go, Action frame)
        {
            PressMouse(0);
            var corners = new Vector3[4];
            (go.transform as RectTransform)?.GetWorldCorners(corners);
            var touch = new EventSystems.PointerEventData(EventSystems.EventSystem.current) { position = (corners[0] + corners[2]) / 2 };
            SetMouse(touch.position);
            SetTouches(new Touch { position = touch.position, _on = go });
            GameObject hit = UI.GraphicRaycaster.topmost(go);
            touch.pointerPress = EventSystems.ExecuteEvents.ExecuteHierarchy(hit, touch, EventSystems.ExecuteEvents.pointerDownHandler);
            frame();
            SetTouches();
            ReleaseMouse(0);
            EventSystems.ExecuteEvents.ExecuteHierarchy(hit, touch, EventSystems.ExecuteEvents.pointerUpHandler);
            EventSystems.ExecuteEvents.ExecuteHierarchy(hit, touch, EventSystems.ExecuteEvents.pointerClickHandler);
        }

        /// Typing on the phone's keyboard that a touch on the input field opened: its text is typed in one frame run,
        /// and its done key pressed in the next; false when the object holds no focused field.
        public static bool Type(GameObject go, string text, Action frame)
        {
            TouchScreenKeyboard keyboard = go?.GetComponent<UI.InputField>()?.touchScreenKeyboard;
            if (keyboard == null) return false;
            keyboard.text = text;
            frame();
            keyboard.done = true;
            frame();
            return true;
        }

        /// For tests: drops every object, scene, coroutine and pending call, and resets Time.
        public static void Reset()
        {
            foreach (GameObject go in _world.ToArray()) if (go.transform.parent == null) Object.destroyNow(go);
            _world.Clear(); _behaviours.Clear(); _animators.Clear(); _coroutines.Clear(); _invokes.Clear(); _destroys.Clear(); _nextFrame.Clear();
            SceneManagement.SceneManager.reset();
            Resources.reset();
            Input.reset();
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0; Time.frameCount = 0; Time.timeScale = 1f;
            QuitRequested = false;
        }
    }
}
