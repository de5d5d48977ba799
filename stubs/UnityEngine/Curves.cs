// Part of the engine stand-in (stubs/UnityEngine): AnimationCurve, Keyframe and Gradient, evaluated for real.
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        /// <summary>
        /// Only time, value and the two tangents are kept, so every curve here is unweighted.
        /// Unity's Keyframe also carries inWeight, outWeight and weightedMode, and its Evaluate
        /// uses them.
        /// </summary>
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] _keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys { get => (Keyframe[])_keys.Clone(); set { _keys = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(_keys, (p, q) => p.time.CompareTo(q.time)); } }
        public int length => _keys.Length;
        public Keyframe this[int i] => _keys[i];

        /// <summary>Hermite interpolation between the keys around t; clamped outside them.</summary>
        public float Evaluate(float t)
        {
            if (_keys.Length == 0) return 0f;
            // Before the first key and after the last, the end values are held, as if both wrap
            // modes were Clamp. This stub has no preWrapMode or postWrapMode, unlike Unity, where
            // loop and ping-pong are possible.
            if (t <= _keys[0].time) return _keys[0].value;
            var last = _keys[_keys.Length - 1];
            if (t >= last.time) return last.value;
            var i = 1;
            while (_keys[i].time < t) i++;
            Keyframe a = _keys[i - 1], b = _keys[i];
            float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }

    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float t)
        {
            var c = colorKeys[0].color;
            // Colour and alpha are always blended linearly between neighbouring keys. Unity's
            // Gradient also has a mode property that can make it step between keys instead.
            for (int i = 0; i < colorKeys.Length; i++)
                if (t >= colorKeys[i].time) c = i + 1 < colorKeys.Length && t < colorKeys[i + 1].time ? Color.Lerp(colorKeys[i].color, colorKeys[i + 1].color, (t - colorKeys[i].time) / (colorKeys[i + 1].time - colorKeys[i].time)) : colorKeys[i].color;
            var a = alphaKeys[0].alpha;
            for (int i = 0; i < alphaKeys.Length; i++)
                if (t >= alphaKeys[i].time) a = i + 1 < alphaKeys.Length && t < alphaKeys[i + 1].time ? Mathf.Lerp(alphaKeys[i].alpha, alphaKeys[i + 1].alpha, (t - alphaKeys[i].time) / (alphaKeys[i + 1].time - alphaKeys[i].time)) : alphaKeys[i].alpha;
            c.a = a;
            return c;
        }
    }
}
