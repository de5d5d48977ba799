using System;
using Game.MapObjects.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.MapObjects.Labels
{
    /// <summary>
    /// A label that follows a map object on screen: each frame it finds the object's viewport position and lets the
    /// subclass show the elements that fit; a tap raises onClick.
    /// </summary>
    public class Label : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        protected Image _icon;
        [SerializeField]
        protected Animator _animatorPreserves;
        [SerializeField]
        private Material _labelMaterial;

        protected readonly int _isInCloseRangeParameter = Animator.StringToHash("isInCloseRange");
        protected Vector3 _targetViewportPos;
        protected float _lastFOV;

        private Transform _target;
        private Material _labelMaterialInstance;
        private bool _visible = true;

        public event Action<Label> onClick;
        public event Action onVisibleChange;

        public virtual GameGUI.Notification.NotificationType? notificationType
        {
            get { return null; }
        }

        /// <summary>
        /// How far past the screen edges (in screens) the object still counts as on screen.
        /// </summary>
        protected virtual Vector2 visibleOffset
        {
            get { return Vector2.zero; }
        }

        public bool isInScreenRange
        {
            get
            {
                var offset = visibleOffset;
                return _targetViewportPos.z > 0
                       && _targetViewportPos.x >= -offset.x && _targetViewportPos.x <= 1 + offset.x
                       && _targetViewportPos.y >= -offset.y && _targetViewportPos.y <= 1 + offset.y;
            }
        }

        /// <summary>
        /// One material for all the label's images, so colouring one recolours them together.
        /// </summary>
        protected Material labelMaterialInstance
        {
            get
            {
                if (_labelMaterialInstance == null && _labelMaterial != null)
                {
                    _labelMaterialInstance = new Material(_labelMaterial);
                }
                return _labelMaterialInstance;
            }
        }

        public Vector2 anchoredPosition
        {
            get { return rectTransform.anchoredPosition; }
            set { rectTransform.anchoredPosition = value; }
        }

        private RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        public void init(SceneObject sceneObject)
        {
            _target = sceneObject.transform;
            name = sceneObject.name;
        }

        public virtual void update(MapObject data)
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void LateUpdate()
        {
            var camera = Camera.main;
            if (_target == null || camera == null)
            {
                return;
            }

            _targetViewportPos = camera.WorldToViewportPoint(_target.position);
            _lastFOV = camera.fieldOfView;
            changeZoom(_lastFOV);
            updatePositionBase();

            var visibleNow = visibleElements(_targetViewportPos, _lastFOV);
            if (visibleNow != _visible)
            {
                _visible = visibleNow;
                if (onVisibleChange != null) onVisibleChange();
            }
        }

        /// <summary>
        /// Places the label over its object in the labels container.
        /// </summary>
        public void updatePositionBase()
        {
            var container = SceneObjects.LabelsContainer.instance;
            var size = container == null ? Vector2.zero : container.rect.size;
            anchoredPosition = new Vector2(_targetViewportPos.x * size.x, _targetViewportPos.y * size.y);
        }

        protected virtual void changeZoom(float fov)
        {
        }

        /// <summary>
        /// Shows the elements that fit the object's place on screen; true when any is shown.
        /// </summary>
        protected virtual bool visibleElements(Vector3 targetViewportPos, float fieldOfView)
        {
            _targetViewportPos = targetViewportPos;
            _lastFOV = fieldOfView;
            return isInScreenRange;
        }

        protected void visible(Component element, bool show, ref bool needShow)
        {
            if (element == null) return;
            element.gameObject.SetActive(show);
            needShow |= show;
        }

        protected void colorizeLabel(Image image, Color color)
        {
            if (image != null) image.color = color;
        }

        protected void colorizeShield(Image image, Color color)
        {
            if (image != null) image.color = color;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClick != null) onClick(this);
        }
    }
}
