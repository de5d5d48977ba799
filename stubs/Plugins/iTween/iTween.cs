// Plug-in stand-in (stubs/Plugins/iTween): the iTween tweening library. Each tween is an iTween
// component on its target that advances in Update, applies its values and calls its onstart,
// onupdate and oncomplete handlers by SendMessage. Hash keys are read without regard to case.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour {
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeOutQuart, easeOutExpo, easeOutCirc, easeOutBack }

    /// <summary>
    /// Only none and loop are offered; iTween also has pingPong, and here a loop simply restarts
    /// from the values taken at the start.
    /// </summary>
    public enum LoopType { none, loop }

    private enum Kind { Value, Scale, RotateAdd, PunchScale, ShakePosition, ShakeRotation }

    private Kind _kind;
    private Hashtable _args;
    private string _name;
    private float _time, _delay, _elapsed;
    private EaseType _ease;
    private LoopType _loop;
    private bool _unscaled, _local, _started, _stopped;
    private bool _isVector;
    private float _fromF, _toF;
    private Vector3 _from, _to, _amount;

    public static Hashtable Hash(params object[] args) {
        var hash = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    /// <summary>Tweens a float or Vector3 from "from" to "to" and hands each value to onupdate.</summary>
    public static void ValueTo(GameObject target, Hashtable args) {
        launch(target, args, Kind.Value);
    }

    public static void ScaleTo(GameObject target, Hashtable args) {
        launch(target, args, Kind.Scale);
    }

    public static void RotateAdd(GameObject target, Hashtable args) {
        launch(target, args, Kind.RotateAdd);
    }

    public static void PunchScale(GameObject target, Hashtable args) {
        launch(target, args, Kind.PunchScale);
    }

    public static void ShakePosition(GameObject target, Hashtable args) {
        launch(target, args, Kind.ShakePosition);
    }

    public static void ShakeRotation(GameObject target, Hashtable args) {
        launch(target, args, Kind.ShakeRotation);
    }

    public static void Stop(GameObject target) {
        stop(target.GetComponents<iTween>(), null);
    }

    public static void Stop(GameObject target, bool includechildren) {
        stop(includechildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>(), null);
    }

    public static void StopByName(GameObject target, string name) {
        stop(target.GetComponents<iTween>(), name);
    }

    private static void stop(iTween[] tweens, string name) {
        foreach (iTween tween in tweens) {
            if (name == null || tween._name == name) {
                tween._stopped = true;
                Destroy(tween);
            }
        }
    }

    private static void launch(GameObject target, Hashtable args, Kind kind) {
        var lower = new Hashtable();
        foreach (DictionaryEntry entry in args) {
            lower[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
        }
        iTween tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._args = lower;
        tween._name = lower["name"] as string;
        tween._time = lower.ContainsKey("time") ? Convert.ToSingle(lower["time"]) : 1f;
        tween._delay = lower.ContainsKey("delay") ? Convert.ToSingle(lower["delay"]) : 0f;
        tween._ease = lower.ContainsKey("easetype") ? (EaseType)lower["easetype"] : EaseType.easeOutExpo;
        tween._loop = lower.ContainsKey("looptype") ? (LoopType)lower["looptype"] : LoopType.none;
        tween._unscaled = lower.ContainsKey("ignoretimescale") && (bool)lower["ignoretimescale"];
        // With no "islocal" key this is true, whereas iTween defaults isLocal to false, so
        // RotateAdd and the shakes work on local rather than world values unless islocal false is
        // passed.
        tween._local = !lower.ContainsKey("islocal") || (bool)lower["islocal"];
    }

    private void Update() {
        if (_stopped) {
            return;
        }
        float delta = _unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!_started) {
            _delay -= delta;
            if (_delay > 0) {
                return;
            }
            begin();
            delta = 0;
        }
        _elapsed += delta;
        float percent = _time > 0 ? Mathf.Clamp01(_elapsed / _time) : 1f;
        apply(percent);
        if (_stopped || percent < 1f) {
            return;
        }
        if (_loop == LoopType.loop) {
            _elapsed = 0;
            return;
        }
        _stopped = true;
        Destroy(this);
        callback("oncomplete", _args["oncompleteparams"]);
    }

    /// <summary>Takes the start values when the delay is over; "speed" turns the distance into a time.</summary>
    private void begin() {
        _started = true;
        _amount = vectorArg("amount", Vector3.zero);
        switch (_kind) {
            case Kind.Value:
                // Only float and Vector3 are handled; iTween's ValueTo also tweens Vector2, Color
                // and Rect, which here reach Convert.ToSingle and throw.
                _isVector = _args["from"] is Vector3;
                if (_isVector) {
                    _from = (Vector3)_args["from"];
                    _to = (Vector3)_args["to"];
                } else {
                    _fromF = Convert.ToSingle(_args["from"]);
                    _toF = Convert.ToSingle(_args["to"]);
                }
                // Only ValueTo turns "speed" into a time here; in iTween ScaleTo and RotateAdd
                // accept speed as well, but here they keep "time" and ignore speed.
                if (_args.ContainsKey("speed")) {
                    float distance = _isVector ? Vector3.Distance(_from, _to) : Mathf.Abs(_toF - _fromF);
                    _time = distance / Convert.ToSingle(_args["speed"]);
                }
                break;
            case Kind.Scale:
                _from = transform.localScale;
                // Reads "scale" only as a Vector3; iTween also takes a Transform there, which this
                // cast rejects with an InvalidCastException.
                _to = _args.ContainsKey("scale") ? (Vector3)_args["scale"] : vectorArg(null, _from);
                break;
            case Kind.RotateAdd:
            case Kind.ShakeRotation:
                _from = _local ? transform.localEulerAngles : transform.eulerAngles;
                break;
            case Kind.PunchScale:
                _from = transform.localScale;
                break;
            case Kind.ShakePosition:
                _from = _local ? transform.localPosition : transform.position;
                break;
        }
        callback("onstart", _args["onstartparams"]);
    }

    private void apply(float percent) {
        float eased = ease(_ease, percent);
        float fade = percent < 1f ? 1f - percent : 0f;
        // onupdate is called only for ValueTo here; iTween calls it every frame for every kind of
        // tween, so one given to ScaleTo, RotateAdd, a punch or a shake never runs.
        switch (_kind) {
            case Kind.Value:
                callback("onupdate", _isVector ? (object)Vector3.LerpUnclamped(_from, _to, eased) : _fromF + (_toF - _fromF) * eased);
                break;
            case Kind.Scale:
                transform.localScale = Vector3.LerpUnclamped(_from, _to, eased);
                break;
            case Kind.RotateAdd:
                setRotation(_from + _amount * eased);
                break;
            case Kind.PunchScale:
                transform.localScale = _from + _amount * punch(percent);
                break;
            case Kind.ShakePosition:
                Vector3 position = _from + Vector3.Scale(_amount, randomUnit()) * fade;
                if (_local) {
                    transform.localPosition = position;
                } else {
                    transform.position = position;
                }
                break;
            case Kind.ShakeRotation:
                setRotation(_from + Vector3.Scale(_amount, randomUnit()) * fade);
                break;
        }
    }

    private void setRotation(Vector3 euler) {
        if (_local) {
            transform.localEulerAngles = euler;
        } else {
            transform.eulerAngles = euler;
        }
    }

    /// <summary>The "amount" (or named) vector, else its parts from "x", "y" and "z" over the fallback.</summary>
    private Vector3 vectorArg(string key, Vector3 fallback) {
        if (key != null && _args.ContainsKey(key)) {
            return (Vector3)_args[key];
        }
        return new Vector3(axis("x", fallback.x), axis("y", fallback.y), axis("z", fallback.z));
    }

    private float axis(string key, float fallback) {
        return _args.ContainsKey(key) ? Convert.ToSingle(_args[key]) : fallback;
    }

    private static Vector3 randomUnit() {
        return new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
    }

    /// <summary>Handlers go to the tween's object unless a "...target" is given; a missing handler is no error.</summary>
    private void callback(string key, object value) {
        string method = _args[key] as string;
        if (string.IsNullOrEmpty(method)) {
            return;
        }
        GameObject receiver = _args[key + "target"] as GameObject ?? gameObject;
        receiver.SendMessage(method, fit(receiver, method, value), SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>A handler that takes an int gets the value cut down to a whole number.</summary>
    private static object fit(GameObject receiver, string method, object value) {
        if (!(value is float)) {
            return value;
        }
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        foreach (MonoBehaviour behaviour in receiver.GetComponents<MonoBehaviour>()) {
            for (Type type = behaviour.GetType(); type != null; type = type.BaseType) {
                foreach (MethodInfo m in type.GetMethods(flags | BindingFlags.DeclaredOnly)) {
                    if (m.Name == method && m.GetParameters().Length == 1) {
                        return m.GetParameters()[0].ParameterType == typeof(int) ? (object)(int)(float)value : value;
                    }
                }
            }
        }
        return value;
    }

    /// <summary>A sine that dies away within the time and ends at rest.</summary>
    private static float punch(float t) {
        return t <= 0f || t >= 1f ? 0f : Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * Mathf.PI * 2f / 0.3f);
    }

    private static float ease(EaseType type, float t) {
        float u = 1f - t;
        switch (type) {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return 1f - u * u;
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return 1f - u * u * u;
            case EaseType.easeOutQuart: return 1f - u * u * u * u;
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeOutCirc: return Mathf.Sqrt(1f - u * u);
            case EaseType.easeOutBack: return 1f + 2.70158f * -u * u * u + 1.70158f * u * u;
            default: return t;
        }
    }
}
