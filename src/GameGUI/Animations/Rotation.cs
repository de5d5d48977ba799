using UnityEngine;

namespace GameGUI.Animations
{
    /// <summary>
    /// Animator state behaviour that turns target from its angles on entering the state to angles, over
    /// duration seconds.
    /// </summary>
    public class Rotation : StateMachineBehaviour
    {
        public Transform target;
        public float duration;
        public Vector3 angles;

        private Vector3 _from;
        private float _elapsed;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _elapsed = 0;
            if (target != null)
                _from = target.localEulerAngles;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _elapsed += Time.deltaTime;
            if (target == null)
                return;
            var t = duration > 0 ? Mathf.Clamp01(_elapsed / duration) : 1f;
            target.localRotation = Quaternion.Slerp(Quaternion.Euler(_from), Quaternion.Euler(angles), t);
        }
    }
}
