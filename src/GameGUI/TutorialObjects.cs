using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameGUI
{
    /// <summary>
    /// An arrow, tip or hand of the tutorial. Of one kind, only those of the top priority show;
    /// priority -1 takes the object out of that choice.
    /// </summary>
    public interface ITutorialObject
    {
        int objectPriority { get; set; }
        GameObject gameObject { get; }
    }

    public abstract class TutorialObject : MonoBehaviour, ITutorialObject
    {
        private int _priority = -1;

        public int objectPriority
        {
            get { return _priority; }
            set { _priority = value; TutorialObjectHelper.updateTutorialObjects(this); }
        }

        public int priority
        {
            get { return objectPriority; }
            set { objectPriority = value; }
        }

        /// <summary>
        /// Puts the object at an anchor of its parent's rect, moved by offset.
        /// </summary>
        protected void place(Vector2 anchor, Vector2 offset)
        {
            var rect = transform as RectTransform;
            if (rect == null) return;
            rect.anchorMin = rect.anchorMax = anchor;
            rect.anchoredPosition = offset;
        }

        protected virtual void OnDestroy()
        {
            if (_priority != -1) objectPriority = -1;
        }
    }

    public class TutorialArrow : TutorialObject
    {
        /// <summary>
        /// The path of the element the arrow points at.
        /// </summary>
        public string targetElem;
    }

    /// <summary>
    /// A text bubble beside an element or at a place on the screen. The tutorial object named
    /// linkedTutorObjName shows and hides with it.
    /// </summary>
    public class TutorialTip : TutorialObject, IPointerClickHandler
    {
        public enum ScreenPosition
        {
            Center,
            Top,
            Bottom,
            Left,
            Right,
            Zoom,
            LeftZoomed,
            RightZoomed
        }

        [SerializeField] private Text _text;

        public bool hideOnClick;
        public string linkedTutorObjName;
        public ScreenPosition position { get; private set; }
        public string description { get; private set; }

        public void show(ScreenPosition position, string description, Vector2 offset)
        {
            this.position = position;
            this.description = description;
            if (_text != null) _text.text = description;
            place(anchorOf(position), offset);
            gameObject.SetActive(true);
            changeLinkedObjectsVisible(true);
        }

        public void hide()
        {
            changeLinkedObjectsVisible(false);
            gameObject.SetActive(false);
        }

        public void changeLinkedObjectsVisible(bool visible)
        {
            if (string.IsNullOrEmpty(linkedTutorObjName)) return;
            foreach (var tutorialObject in Platform.SceneUtils.objectsFromAll<TutorialObject>())
                if (tutorialObject != this && tutorialObject.name == linkedTutorObjName)
                    tutorialObject.gameObject.SetActive(visible);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (hideOnClick) hide();
        }

        private static Vector2 anchorOf(ScreenPosition position)
        {
            switch (position)
            {
                case ScreenPosition.Top: return new Vector2(0.5f, 1);
                case ScreenPosition.Bottom: return new Vector2(0.5f, 0);
                case ScreenPosition.Left:
                case ScreenPosition.LeftZoomed: return new Vector2(0, 0.5f);
                case ScreenPosition.Right:
                case ScreenPosition.RightZoomed: return new Vector2(1, 0.5f);
                default: return new Vector2(0.5f, 0.5f);
            }
        }
    }

    /// <summary>
    /// A hand playing a gesture (its animator state of the same name) at an anchor of its parent.
    /// </summary>
    public class TutorialHand : TutorialObject
    {
        public enum HandAnimation
        {
            Click,
            DoubleClick,
            LongClick,
            Swipe,
            Drag
        }

        public enum AnchorsPosition
        {
            Center,
            Top,
            Bottom,
            Left,
            Right
        }

        public HandAnimation handAnimation { get; private set; }

        public void show(HandAnimation animation, AnchorsPosition anchor, Vector2 offset)
        {
            handAnimation = animation;
            place(anchorOf(anchor), offset);
            gameObject.SetActive(true);
            var animator = GetComponent<Animator>();
            if (animator != null) animator.SetTrigger(animation.ToString());
        }

        private static Vector2 anchorOf(AnchorsPosition anchor)
        {
            switch (anchor)
            {
                case AnchorsPosition.Top: return new Vector2(0.5f, 1);
                case AnchorsPosition.Bottom: return new Vector2(0.5f, 0);
                case AnchorsPosition.Left: return new Vector2(0, 0.5f);
                case AnchorsPosition.Right: return new Vector2(1, 0.5f);
                default: return new Vector2(0.5f, 0.5f);
            }
        }
    }
}
