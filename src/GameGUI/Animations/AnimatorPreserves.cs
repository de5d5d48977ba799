/*
 * Keeps an Animator's layer states and parameter values while its GameObject is disabled and
 * re-enabled. OnDisable records each layer's current state, normalized time and weight, plus every
 * Int, Float and Bool parameter. OnEnable writes the recorded parameters back, then applies Bool
 * values queued through SetBool while the Animator was not initialized, then jumps each layer back
 * to its saved state. All three collections are cleared after restoring, so each snapshot is
 * applied once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameGUI.Animations
{
    public class AnimatorPreserves : MonoBehaviour
    {
        /// <summary>
        /// Fetched in Awake, so the Animator is expected on this same GameObject before OnEnable or
        /// SetBool run.
        /// </summary>
        private Animator _animator;
        /// <summary>
        /// One entry per layer in index order; restore uses the list position as the layer index.
        /// </summary>
        private readonly List<LayerParameters> _animatorStates = new List<LayerParameters>();
        private readonly Dictionary<AnimatorControllerParameter, object> _parameters =
            new Dictionary<AnimatorControllerParameter, object>();

        /// <summary>
        /// Values set through SetBool while the Animator is not initialized, keyed by parameter id;
        /// restore applies them after the saved parameters, so they win over the snapshot.
        /// </summary>
        private readonly Dictionary<int, AnimatorParameter> _parametersDisabled =
            new Dictionary<int, AnimatorParameter>();

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        private void OnDisable()
        {
            saveState();
        }

        private void OnEnable()
        {
            restore();
        }

        public void SetBool(int id, bool value)
        {
            // An initialized Animator takes the value at once; otherwise the value is held for the
            // next OnEnable.
            if (_animator.isInitialized)
            {
                _animator.SetBool(id, value);
                return;
            }

            AnimatorParameter animatorParameter;
            if (_parametersDisabled.TryGetValue(id, out animatorParameter))
            {
                // The same value is already queued, so nothing changes.
                if ((bool) animatorParameter.value == value)
                {
                    return;
                }
            }
            else
            {
                animatorParameter = new AnimatorParameter
                {
                    type = AnimatorControllerParameterType.Bool
                };
                _parametersDisabled.Add(id, animatorParameter);
            }

            animatorParameter.value = value;
        }

        private void saveState()
        {
            for (var i = 0; i < _animator.layerCount; i++)
            {
                var stateInfo = _animator.GetCurrentAnimatorStateInfo(i);
                // Only the short name hash is kept, which CrossFade in restore uses to find the
                // state on that layer.
                var stateParameters = new LayerParameters(stateInfo.shortNameHash, stateInfo.normalizedTime,
                    _animator.GetLayerWeight(i));
                _animatorStates.Add(stateParameters);
            }

            foreach (var parameter in _animator.parameters)
            {
                object value = null;
                switch (parameter.type)
                {
                    case AnimatorControllerParameterType.Int:
                        value = _animator.GetInteger(parameter.nameHash);
                        break;
                    case AnimatorControllerParameterType.Float:
                        value = _animator.GetFloat(parameter.nameHash);
                        break;
                    case AnimatorControllerParameterType.Bool:
                        value = _animator.GetBool(parameter.nameHash);
                        break;
                    default:
                        // A Trigger parameter, or any type other than Int, Float and Bool, ends
                        // the snapshot with this exception.
                        throw new ArgumentOutOfRangeException();
                }

                // Keyed by the parameter object, not its hash; restore reads the type and nameHash
                // back from the key.
                _parameters.Add(parameter, value);
            }
        }

        private void restore()
        {
            foreach (var pair in _parameters)
            {
                var parameter = pair.Key;
                var value = pair.Value;
                switch (parameter.type)
                {
                    case AnimatorControllerParameterType.Int:
                        _animator.SetInteger(parameter.nameHash, (int) value);
                        break;
                    case AnimatorControllerParameterType.Float:
                        _animator.SetFloat(parameter.nameHash, (float) value);
                        break;
                    case AnimatorControllerParameterType.Bool:
                        _animator.SetBool(parameter.nameHash, (bool) value);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            _parameters.Clear();

            // Runs after the snapshot, so a Bool changed while disabled overrides its value from
            // disable time: a saved true followed by SetBool(id, false) while inactive ends as
            // false.
            foreach (var pair in _parametersDisabled)
            {
                var parameter = pair.Key;
                var animatorParameter = pair.Value;
                switch (animatorParameter.type)
                {
                    case AnimatorControllerParameterType.Int:
                        _animator.SetInteger(parameter, (int) animatorParameter.value);
                        break;
                    case AnimatorControllerParameterType.Float:
                        _animator.SetFloat(parameter, (float) animatorParameter.value);
                        break;
                    case AnimatorControllerParameterType.Bool:
                        _animator.SetBool(parameter, (bool) animatorParameter.value);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            _parametersDisabled.Clear();

            for (var i = 0; i < _animatorStates.Count; i++)
            {
                var stateParameters = _animatorStates[i];
                // A zero-duration cross-fade jumps the layer to the saved state at its saved
                // position; a normalized time of 0.4 resumes it 40% through instead of at the
                // start.
                _animator.CrossFade(stateParameters.shortNameHash, 0f, i, stateParameters.normalizedTime);
                _animator.SetLayerWeight(i, stateParameters.weight);
            }

            _animatorStates.Clear();
        }

        /// <summary>
        /// Snapshot of one layer: state hash, playback position and layer weight.
        /// </summary>
        private class LayerParameters
        {
            public readonly int shortNameHash;
            public readonly float normalizedTime;
            public readonly float weight;

            public LayerParameters(int shortNameHash, float normalizedTime, float weight)
            {
                this.shortNameHash = shortNameHash;
                this.normalizedTime = normalizedTime;
                this.weight = weight;
            }
        }
    }
}
