// Part of the engine stand-in (stubs/UnityEngine): Animator and the legacy Animation keep their parameters,
// states and clip times; a state's time runs with Time.time. No controller graph is evaluated; an Animator with a
// controller enters its default state (the controller's first clip), calls its clip's events as their times come, and
// at the end of a clip that does not loop passes to the controller's next clip (a transition on exit time).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int _name, _fullPath;
        internal float _time, _length, _speed;
        internal bool _loop;
        public int shortNameHash => _name;
        public int fullPathHash => _fullPath;
        public int nameHash => _fullPath;
        public float normalizedTime => _time;
        public float length => _length;
        public float speed => _speed;
        public bool loop => _loop;
        public bool IsName(string name) { var h = Animator.StringToHash(name); return h == _name || h == _fullPath; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        /// <summary>A state lasts one second unless the controller has a clip of its name.</summary>
        class Layer { public int state, path; public float enteredAt, startTime, weight; }

        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        Dictionary<int, AnimatorControllerParameter> _params = new Dictionary<int, AnimatorControllerParameter>();
        Dictionary<int, object> _values = new Dictionary<int, object>();
        List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();
        readonly List<Layer> _layers = new List<Layer> { new Layer { weight = 1f } };
        int _owner;
        int _eventsState;
        float _eventsEntered, _eventsDone;

        public Animator() { EngineLoop.addAnimator(this); }

        /// <summary>Instantiate copies fields by reference; a copy takes its own tables (and behaviours) on first use.</summary>
        void own()
        {
            if (_owner == GetInstanceID()) return;
            _owner = GetInstanceID();
            _params = new Dictionary<int, AnimatorControllerParameter>(_params);
            _values = new Dictionary<int, object>(_values);
            _behaviours = new List<StateMachineBehaviour>();
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public float speed { get; set; } = 1f;
        /// <summary>Initialized while its object is active, as a loaded controller would be.</summary>
        public bool isInitialized => gameObject != null && gameObject.activeInHierarchy;
        public int layerCount => _layers.Count;
        public AnimatorControllerParameter[] parameters => _params.Values.ToArray();

        /// <summary>A stable 32-bit FNV-1a hash of the name.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                // Unity's Animator.StringToHash is a different hash function, so a hash number
                // copied from Unity or its data does not match the one this gives for the same
                // name.
                uint h = 2166136261;
                foreach (var c in name ?? "") { h ^= c; h *= 16777619; }
                lock (_names) _names[(int)h] = name;
                return (int)h;
            }
        }

        float now => updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;

        void set(int id, AnimatorControllerParameterType type, object value)
        {
            own();
            // An unknown id gets a new parameter here; Unity only sets parameters the controller
            // defines and logs a warning for others, whose values then read back as the default.
            if (!_params.ContainsKey(id)) { string n; lock (_names) _names.TryGetValue(id, out n); _params[id] = new AnimatorControllerParameter { name = n ?? id.ToString(), type = type }; }
            _values[id] = value;
        }
        T get<T>(int id) => _values.TryGetValue(id, out var v) && v is T t ? t : default(T);

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => set(id, AnimatorControllerParameterType.Bool, value);
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => get<bool>(id);
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => set(id, AnimatorControllerParameterType.Float, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => get<float>(id);
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => set(id, AnimatorControllerParameterType.Int, value);
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => get<int>(id);
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        /// <summary>
        /// The trigger stays true until ResetTrigger, since nothing here consumes it; in Unity a
        /// transition that fires on a trigger resets it.
        /// </summary>
        public void SetTrigger(int id) => set(id, AnimatorControllerParameterType.Trigger, true);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => set(id, AnimatorControllerParameterType.Trigger, false);

        Layer layer(int index) { while (_layers.Count <= index) _layers.Add(new Layer()); return _layers[index]; }
        public float GetLayerWeight(int layerIndex) => layer(layerIndex).weight;
        public void SetLayerWeight(int layerIndex, float weight) => layer(layerIndex).weight = weight;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var l = this.layer(Math.Max(layer, 0));
            string n; lock (_names) _names.TryGetValue(stateNameHash, out n);
            l.state = stateNameHash;
            l.path = StringToHash((layer <= 0 ? "Base Layer" : "Layer " + layer) + "." + (n ?? stateNameHash.ToString()));
            l.enteredAt = now;
            l.startTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }
        /// <summary>
        /// transitionDuration is ignored and the state switches at once, where Unity blends from
        /// the old state over that duration.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateName, layer, normalizedTime);
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateNameHash, layer, normalizedTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var l = layer(layerIndex);
            string n; lock (_names) _names.TryGetValue(l.state, out n);
            var clip = n == null ? null : runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null && c.name == n);
            var length = clip != null && clip.length > 0 ? clip.length : 1f;
            return new AnimatorStateInfo { _name = l.state, _fullPath = l.path, _length = length, _speed = speed, _loop = clip != null && clip.wrapMode == WrapMode.Loop, _time = l.startTime + (now - l.enteredAt) * speed / length };
        }

        /// <summary>
        /// Run by the player loop after Update: a live Animator with a controller enters its default state (the first clip)
        /// and calls, on its object's behaviours, the events of its current state's clip whose time has come since last;
        /// a clip that does not loop, once played, passes to the controller's next.
        /// </summary>
        internal void step()
        {
            var clips = runtimeAnimatorController?.animationClips;
            if (clips == null || clips.Length == 0 || !isActiveAndEnabled || !gameObject.live) return;
            var l = _layers[0];
            if (l.state == 0) Play(clips[0].name, 0);
            string n; lock (_names) _names.TryGetValue(l.state, out n);
            var clip = clips.FirstOrDefault(c => c != null && c.name == n);
            if (clip == null) return;
            if (_eventsState != l.state || _eventsEntered != l.enteredAt) { _eventsState = l.state; _eventsEntered = l.enteredAt; _eventsDone = -1f; }
            float time = l.startTime * clip.length + (now - l.enteredAt) * speed, done = _eventsDone;
            _eventsDone = time;
            // Sends no argument, whereas Unity passes the event's float, int, string or object
            // parameter, or the AnimationEvent itself, to a function that takes one.
            foreach (var e in clip.events) if (e.time > done && e.time <= time && Object.alive(this)) Messages.send(gameObject, e.functionName, null);
            int next = Array.IndexOf(clips, clip) + 1;
            if (clip.wrapMode != WrapMode.Loop && time >= clip.length && next < clips.Length) Play(clips[next].name, 0);
        }

        /// <summary>The behaviour of type T on the controller's states: one kept per animator, made on first request.</summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            // Where the controller has no behaviour of type T, Unity returns null; this stub makes
            // one instead, so the result is never null.
            own();
            var b = _behaviours.OfType<T>().FirstOrDefault();
            if (b == null) _behaviours.Add(b = ScriptableObject.CreateInstance<T>());
            return b;
        }
    }

    public class AnimationState
    {
        internal float _setTime, _setAt;
        internal bool _playing;
        internal Animation _owner;
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float length => clip == null ? 0f : clip.length;
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public bool enabled { get => _playing; set { if (value && !_playing) time = time; _playing = value; } }
        public WrapMode wrapMode { get; set; }
        public float time
        {
            get => _playing ? _setTime + (Time.time - _setAt) * speed : _setTime;
            set { _setTime = value; _setAt = Time.time; }
        }
        public float normalizedTime { get => length == 0 ? 1f : time / length; set => time = value * length; }
        internal bool running => _playing && ((wrapMode == WrapMode.Default ? _owner.wrapMode : wrapMode) == WrapMode.Loop || time < length);
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> _states = new List<AnimationState>();
        readonly Queue<string> _queue = new Queue<string>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] => _states.FirstOrDefault(s => s.name == name);
        public IEnumerator GetEnumerator() => _states.ToList().GetEnumerator();

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            var s = this[newName];
            if (s == null) _states.Add(s = new AnimationState { name = newName, _owner = this });
            s.clip = clip;
        }

        /// <summary>Plays on while a looping or unfinished state runs; then the next queued state starts.</summary>
        public bool isPlaying { get { advanceQueue(); return _states.Any(s => s.running); } }

        void advanceQueue()
        {
            while (_queue.Count > 0 && !_states.Any(s => s.running))
            {
                var finished = _states.Where(s => s._playing).Select(s => s._setAt + (s.length - s._setTime) / (s.speed == 0 ? 1 : s.speed)).DefaultIfEmpty(Time.time).Max();
                foreach (var s in _states) s._playing = false;
                var next = this[_queue.Dequeue()];
                if (next != null) { next._playing = true; next._setTime = Time.time - finished; next._setAt = Time.time; }
            }
        }

        public bool Play() => clip != null && Play(clip.name);
        /// <summary>
        /// The PlayMode is ignored; every Play here stops all other states, whether StopSameLayer
        /// or StopAll is given.
        /// </summary>
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = this[animation];
            if (s == null && clip != null && clip.name == animation) { AddClip(clip, animation); s = this[animation]; }
            if (s == null) return false;
            _queue.Clear();
            foreach (var o in _states) if (o != s) o._playing = false;
            if (!s._playing) { s.time = 0f; s._playing = true; } else if (!s.running) s.time = 0f;
            return true;
        }
        /// <summary>
        /// fadeLength is ignored and the state switches at once, where Unity fades it in and the
        /// others out over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            var s = this[animation];
            if (s == null) return;
            // The weight is set at once; Unity moves it to targetWeight over fadeLength.
            s.weight = targetWeight;
            if (!s._playing) { s.time = 0f; s._playing = true; }
        }
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers)
        {
            var s = this[animation];
            if (s == null) return null;
            if (queue == QueueMode.PlayNow || !isPlaying) Play(animation); else _queue.Enqueue(animation);
            // Returns the shared state; Unity's CrossFadeQueued returns a new duplicate state for
            // the queued play.
            return s;
        }
        public void Stop() { _queue.Clear(); foreach (var s in _states) { s._playing = false; s.time = 0f; } }
        public void Stop(string name) { var s = this[name]; if (s != null) { s._playing = false; s.time = 0f; } }
    }
}
