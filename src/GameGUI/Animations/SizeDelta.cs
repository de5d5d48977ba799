using UnityEngine;

namespace GameGUI.Animations
{
    /// <summary>
    /// Animator state behaviour that grows target's size from start to end while its state plays,
    /// over duration seconds, or over the state's length when no duration is set.
    /// </summary>
    public class SizeDelta : StateMachineBehaviour
    {
        public RectTransform target;
        public float duration;
        public Vector2 start;
        public Vector2 end;

        private float _elapsed;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _elapsed = 0;
            if (target != null)
                target.sizeDelta = start;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _elapsed += Time.deltaTime;
            if (target != null)
                target.sizeDelta = Vector2.Lerp(start, end, duration > 0 ? _elapsed / duration : stateInfo.normalizedTime);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (target != null)
                target.sizeDelta = end;
        }
    }
}
