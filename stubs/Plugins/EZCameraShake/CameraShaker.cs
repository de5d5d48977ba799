// Plug-in stand-in (stubs/Plugins/EZCameraShake): EZ Camera Shake's shaker and shake instance,
// beside CameraShakeState in src/EZCameraShake.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake {
    /// <summary>Offsets its transform by the sum of the running shakes, on top of wherever else it is moved.</summary>
    public class CameraShaker : MonoBehaviour {
        public static CameraShaker Instance;

        private readonly List<CameraShakeInstance> _shakes = new List<CameraShakeInstance>();
        private Vector3 _position;
        private Vector3 _rotation;

        private void Awake() {
            Instance = this;
        }

        /// <summary>
        /// Unlike EZ Camera Shake, whose StartShake gives the new shake the shaker's default
        /// position and rotation influences, this leaves both at zero, so the shake moves nothing
        /// until the caller sets them.
        /// </summary>
        public CameraShakeInstance StartShake(float magnitude, float roughness, float fadeInTime) {
            var shake = new CameraShakeInstance(magnitude, roughness, fadeInTime);
            _shakes.Add(shake);
            return shake;
        }

        private void Update() {
            Vector3 position = Vector3.zero, rotation = Vector3.zero;
            for (int i = _shakes.Count - 1; i >= 0; i--) {
                CameraShakeInstance shake = _shakes[i];
                if (shake.CurrentState == CameraShakeState.Inactive) {
                    if (shake.DeleteOnInactive) {
                        _shakes.RemoveAt(i);
                    }
                    continue;
                }
                Vector3 offset = shake.UpdateShake(Time.deltaTime);
                position += Vector3.Scale(offset, shake.PositionInfluence);
                rotation += Vector3.Scale(offset, shake.RotationInfluence);
            }
            transform.localPosition += position - _position;
            transform.localEulerAngles += rotation - _rotation;
            _position = position;
            _rotation = rotation;
        }
    }

    /// <summary>One shake: smooth noise of the given magnitude whose speed follows roughness, faded in and out.</summary>
    public class CameraShakeInstance {
        public float Magnitude;
        public float Roughness;
        public Vector3 PositionInfluence;
        public Vector3 RotationInfluence;
        /// <summary>
        /// Starts false here, where EZ Camera Shake starts it true, so a finished shake stays in
        /// the shaker's list.
        /// </summary>
        public bool DeleteOnInactive;

        private float _fade;
        private float _fadeInTime;
        private float _fadeOutTime;
        private bool _fadingOut;
        private float _tick = Random.Range(-100f, 100f);

        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime) {
            Magnitude = magnitude;
            Roughness = roughness;
            _fadeInTime = fadeInTime;
            _fade = fadeInTime > 0 ? 0 : 1;
        }

        public CameraShakeState CurrentState {
            get {
                if (_fadingOut) {
                    return _fade > 0 ? CameraShakeState.FadingOut : CameraShakeState.Inactive;
                }
                return _fade < 1 ? CameraShakeState.FadingIn : CameraShakeState.Sustained;
            }
        }

        public void StartFadeOut(float fadeOutTime) {
            _fadingOut = true;
            _fadeOutTime = fadeOutTime;
            if (fadeOutTime <= 0) {
                _fade = 0;
            }
        }

        public Vector3 UpdateShake(float deltaTime) {
            if (_fadingOut) {
                _fade = Mathf.Max(0, _fade - deltaTime / _fadeOutTime);
            } else if (_fade < 1) {
                _fade = Mathf.Min(1, _fade + deltaTime / _fadeInTime);
            }
            _tick += deltaTime * Roughness * _fade;
            float scale = Magnitude * _fade;
            return new Vector3(noise(_tick), noise(_tick + 33f), noise(_tick + 66f)) * scale;
        }

        private static float noise(float t) {
            return (Mathf.Sin(t * 1.7f) + Mathf.Sin(t * 2.9f + 1.3f)) * 0.5f;
        }
    }
}
