using UnityEngine;

namespace GameGUI.Animations
{
    /// <summary>
    /// Animator state behaviour that turns target from its local angles on entering the state to angles, over duration seconds.
    /// </summary>
    public class Rotation : StateMachineBehaviour
    {
        public Transform target;
        public float duration;
        public Vector3 angles;

        private Quaternion _start;
        private float _elapsed;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _elapsed = 0;
            if (target != null)
                _start = target.localRotation;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _elapsed += Time.deltaTime;
            if (target != null)
                target.localRotation = Quaternion.Slerp(_start, Quaternion.Euler(angles), duration > 0 ? _elapsed / duration : 1f);
        }
    }
}
