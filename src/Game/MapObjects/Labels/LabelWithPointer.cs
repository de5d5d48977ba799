using UnityEngine;
using UnityEngine.UI;

namespace Game.MapObjects.Labels
{
    /// <summary>
    /// A label that, while its object is off screen, turns into a pointer kept on the screen's edge by the ClampArea.
    /// </summary>
    public class LabelWithPointer : Label
    {
        [SerializeField]
        protected Image _pointerBackground;
        [SerializeField]
        protected RectTransform _labelArrowContainer;

        private ClampArea _clampArea;

        public bool isPointerMode
        {
            get { return !isInScreenRange && _pointerBackground != null && _pointerBackground.gameObject.activeSelf; }
        }

        protected override void Start()
        {
            base.Start();
            _clampArea = FindObjectOfType<ClampArea>();
            if (_clampArea != null) _clampArea.add(this);
        }

        protected virtual void OnDestroy()
        {
            if (_clampArea != null) _clampArea.remove(this);
        }
    }
}
