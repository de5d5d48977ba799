using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameGUI.Animations
{
    /// <summary>
    /// Sets parameters on the Animator of its object. A parameter is applied at the end of the
    /// frame unless set immediately; pending ones of a group can be dropped with removeGroup.
    /// onParameterSet reports each parameter as it is applied.
    /// </summary>
    public class AnimatorController : MonoBehaviour
    {
        private readonly List<AnimatorParameter> _pending = new List<AnimatorParameter>();
        private Animator _animator;

        public event Action<AnimatorParameter> onParameterSet;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        public void setParameter(AnimatorParameter parameter, bool immediately = false)
        {
            if (immediately)
                apply(parameter);
            else
                _pending.Add(parameter);
        }

        public void removeGroup(string group)
        {
            _pending.RemoveAll(parameter => parameter.group == group);
        }

        private void LateUpdate()
        {
            if (_pending.Count == 0)
                return;
            var parameters = _pending.ToArray();
            _pending.Clear();
            foreach (var parameter in parameters)
                apply(parameter);
        }

        private void apply(AnimatorParameter parameter)
        {
            if (_animator != null)
                parameter.applyTo(_animator);
            onParameterSet?.Invoke(parameter);
        }
    }
}
