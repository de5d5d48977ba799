/*
 * Tween-driven UI animations: each component runs one iTween value tween on its own GameObject and
 * turns the tweened number into an alpha, a counter value, a position offset or a scale on a
 * separate target. A caller fills a settings object and calls the subclass entry method, which
 * stores it in _settingsInner and calls tweenTo. iTween calls back by method name, so each
 * subclass names its handlers tweenStart, tweenProgress and tweenComplete followed by its class
 * name. A zero time skips the tween through forceComplete, and completion goes through
 * tweenComplete, which runs onComplete once and hands the component to SceneUtils.disableDestroy.
 */
using Platform;
using UnityEngine;

namespace GameGUI.Animations
{
    public abstract class AnimationSettings
    {
        /// <summary>
        /// The object being animated; the tween itself runs on this component's own GameObject.
        /// </summary>
        public GameObject target;
        public float time = 1f;
        public float delay;
        /// <summary>
        /// Lets tweenComplete skip a second completion, for example when forceComplete is called
        /// after the tween has already finished.
        /// </summary>
        public bool isCompleted;
        public System.Action onComplete;
    }

    public abstract class BaseAnimationComponent : MonoBehaviour
    {
        protected AnimationSettings _settingsInner;
        private float _to;

        /// <summary>
        /// Serves as the iTween name and as the suffix of callback method names: FaderComponent
        /// gets tweenProgressFaderComponent, so renaming a subclass means renaming its handlers.
        /// </summary>
        public string tweenName {
            get {
                return GetType().Name;
            }
        }

        protected virtual void tweenTo(float from, float to, iTween.EaseType easeType = iTween.EaseType.linear)
        {
            _settingsInner.target.SetActive(true);
            _settingsInner.isCompleted = false;
            _to = to;
            enabled = true;

            // A zero duration jumps to the end value through the subclass forceComplete instead of
            // starting a tween.
            if (_settingsInner.time == 0)
            {
                forceComplete();
                return;
            }
            if (_settingsInner.delay == 0)
            {
                initTween(from, to, easeType);
            }
            else
            {
                // Delay is in seconds and the scheduler takes milliseconds, so 0.25 becomes 250.
                TheGame.ioc.getClass<IScheduler>().schedule(
                    (int)(_settingsInner.delay * 1000), (x) =>
                    {
                        // Unity's overloaded equality reports a destroyed component as null, so a
                        // delay that outlives this component starts no tween.
                        if (this != null)
                        {
                            initTween(from, to, easeType);
                        }
                    });
            }
        }

        void initTween(float from, float to, iTween.EaseType easeType)
        {
            iTween.ValueTo(gameObject, iTween.Hash(
                "name", tweenName,
                "from", from,
                "to", to,
                "time", _settingsInner.time,
                "easeType", easeType,
                "onStart", "tweenStart" + tweenName,
                "onUpdate", "tweenProgress" + tweenName,
                "onComplete", "tweenComplete" + tweenName,
                "ignoreTimescale", true));
        }

        protected void tweenComplete()
        {
            // Already completed: onComplete has run and stop has been called.
            if (_settingsInner.isCompleted)
            {
                return;
            }
            if(_settingsInner.onComplete != null){
                _settingsInner.onComplete();
            }
            _settingsInner.isCompleted = true;
            stop();
        }

        public virtual void forceComplete()
        {
            tweenComplete();
        }

        public void stop(){
            Platform.SceneUtils.disableDestroy(this);
        }
    }

    public class FaderSettings : AnimationSettings
    {
        public bool isFadeIn;
        public bool blockRaycast = true;
        public iTween.EaseType easeType = iTween.EaseType.linear;
    }

    /// <summary>
    /// Fades the target by tweening a CanvasGroup alpha between 0 and 1.
    /// </summary>
    class FaderComponent : BaseAnimationComponent
    {
        private CanvasGroup _canvasGroup;

        private FaderSettings settings {
            get {
                return (FaderSettings)_settingsInner;
            }
        }

        public void fadeElement(FaderSettings settingsExtend)
        {
            _settingsInner = settingsExtend;
            _canvasGroup = Platform.SceneUtils.getOrAddComponent<CanvasGroup>(_settingsInner.target);
            // Alpha is set to the start value before tweenTo, so a fade-in starts invisible even
            // while a delay holds back the tween.
            tweenProgressFaderComponent(settingsExtend.isFadeIn ? 0 : 1);
            tweenTo(settingsExtend.isFadeIn ? 0 : 1, settingsExtend.isFadeIn ? 1 : 0, settingsExtend.easeType);
        }

        void tweenStartFaderComponent()
        {
            // Clicks pass through the target while it fades.
            _canvasGroup.blocksRaycasts = false;
        }

        void tweenProgressFaderComponent(float tweenValue)
        {
            _canvasGroup.alpha = tweenValue;
        }

        void tweenCompleteFaderComponent()
        {
            // Raycast blocking returns only when blockRaycast is set and the fade ended fully
            // opaque, so a faded-out element stays click-through.
            if (settings.blockRaycast && _canvasGroup.alpha == 1)
            {
                _canvasGroup.blocksRaycasts = true;
            }
            tweenComplete();
        }

        public override void forceComplete()
        {
            // Runs the three handlers in tween order so the raycast state matches a finished fade.
            tweenStartFaderComponent();
            tweenProgressFaderComponent(settings.isFadeIn ? 1 : 0);
            tweenCompleteFaderComponent();
        }
    }

    public class NumberAdditionSettings : AnimationSettings
    {
        public float from;
        public float to;

        public System.Action<float> onChange;
        /// <summary>
        /// Hides AnimationSettings.onComplete: a callback assigned through a NumberAdditionSettings
        /// reference is run by tweenCompleteNumberAdditionComponent, while tweenComplete separately
        /// runs the base field.
        /// </summary>
        public new System.Action onComplete;
        public iTween.EaseType easeType = iTween.EaseType.linear;
    }

    class NumberAdditionComponent : BaseAnimationComponent
    {
        private NumberAdditionSettings settings {
            get {
                return (NumberAdditionSettings)_settingsInner;
            }
        }

        public void animateAdding(NumberAdditionSettings settingsExtend)
        {
            _settingsInner = settingsExtend;
            // With nothing to animate or a zero time, the final value is reported once and the
            // animation completes without a tween.
            if (settingsExtend.from == settingsExtend.to || settingsExtend.time == 0)
            {
                tweenProgressNumberAdditionComponent(settingsExtend.to);
                tweenCompleteNumberAdditionComponent();
                return;
            }

            tweenTo(settingsExtend.from, settingsExtend.to, settingsExtend.easeType);
        }

        /// <summary>
        /// onChange is called without a null check, so it must be set.
        /// </summary>
        void tweenProgressNumberAdditionComponent(float tweenValue)
        {
            ((NumberAdditionSettings)_settingsInner).onChange(tweenValue);
        }

        void tweenCompleteNumberAdditionComponent()
        {
            if (((NumberAdditionSettings)_settingsInner).onComplete != null)
            {
                ((NumberAdditionSettings)_settingsInner).onComplete();
            }
            tweenComplete();
        }

        public override void forceComplete()
        {
            tweenProgressNumberAdditionComponent(settings.to);
            tweenCompleteNumberAdditionComponent();
        }
    }

    public class SlidingSettings: AnimationSettings
    {
        public bool slideIn;
        public bool horizontal;
        public float offset;
    }

    public class SlidingComponent: BaseAnimationComponent 
    {
        private RectTransform _target;
        private bool _slideIn;
        private float _startPos;
        private float _slideLength;
        private GUIUtils.ScreenPart _scrPart;

        public bool isSlidedIn
        {
            get
            {
                return _slideIn;
            }
        }

        public SlidingSettings settings {
            get {
                return (SlidingSettings)_settingsInner;
            }
        }

        public void slideElement(SlidingSettings settingsExtend)
        {
            _settingsInner = settingsExtend;

            _slideIn = settingsExtend.slideIn;
            if (_target == null)
            {
                _target = _settingsInner.target.GetComponent<RectTransform>();

                // Computed only on the first call and cached with the target: the explicit offset,
                // or else the distance of the anchored position from the anchor, plus the part of
                // the element beyond its pivot. Horizontal with x = 200, width 100, pivot 0.5 and
                // no offset gives 200 + 100 * 0.5 = 250.
                _slideLength = settings.offset == 0 ? Mathf.Abs(settings.horizontal ? _target.anchoredPosition.x : _target.anchoredPosition.y) : settings.offset;
                _slideLength += (settings.horizontal ? _target.rect.width : _target.rect.height) * (1 - (settings.horizontal ? _target.pivot.x : _target.pivot.y));
                _scrPart = GUIUtils.getScreenPart(_target);
            }

            // Each call starts from the current position, so the offset is applied relative to
            // where the element is now.
            _startPos = settings.horizontal ? _target.anchoredPosition.x : _target.anchoredPosition.y;
            setDirection(settingsExtend.slideIn);

            // Tweens an offset from 0 to the signed slide length, with easeInQuad for sliding in
            // and easeOutQuad for sliding out.
            tweenTo(0, _slideLength, settingsExtend.slideIn ? iTween.EaseType.easeInQuad : iTween.EaseType.easeOutQuad);
        }

        void tweenProgressSlidingComponent(float tweenValue)
        {
            _target.anchoredPosition = settings.horizontal ? new Vector3(_startPos + tweenValue, _target.anchoredPosition.y) : new Vector3(_target.anchoredPosition.x, _startPos + tweenValue);
        }

        void tweenCompleteSlidingComponent()
        {
            tweenComplete();
        }

        public override void forceComplete()
        {
            tweenProgressSlidingComponent(_slideLength);
            tweenCompleteSlidingComponent();
        }

        /// <summary>
        /// Вычисляет смещение в зависимости от наприления анимации и расположения объекта на экране
        /// </summary>
        void setDirection(bool slideIn)
        {
            // The sign from the previous call is dropped first. Horizontally, an element on the
            // right slides in with a negative offset and out with a positive one, and the reverse
            // on the left; vertically, an element at the bottom slides in upward and any other
            // slides in downward.
            _slideLength = Mathf.Abs(_slideLength);
            if (settings.horizontal)
            {
                if (GUIUtils.isRight(_scrPart))
                {
                    _slideLength = slideIn ? -_slideLength : _slideLength;
                }
                else
                {
                    _slideLength = slideIn ? _slideLength : -_slideLength;
                }
            }
            else
            {
                if (GUIUtils.isDown(_scrPart))
                {
                    _slideLength = slideIn ? _slideLength : -_slideLength;
                }
                else
                {
                    _slideLength = slideIn ? -_slideLength : _slideLength;
                }
            }
        }
    }

    public class ScalingSettings: AnimationSettings
    {
        public float from;
        public float to;
    }

    class ScalingComponent : BaseAnimationComponent
    {
        private Vector3 _baseScale;
        private float _tweenValue;

        public ScalingSettings settings {
            get {
                return (ScalingSettings)_settingsInner;
            }
        }

        public void scaleTarget(ScalingSettings settingsExtend)
        {
            _settingsInner = settingsExtend;
            // The base scale is always one, so the target's scale becomes exactly the tweened
            // value on every axis, whatever scale it had before.
            _baseScale = new Vector3(1, 1, 1);
            tweenTo(settingsExtend.from, settingsExtend.to, iTween.EaseType.easeOutCubic);
        }

        void tweenProgressScalingComponent(float tweenValue)
        {
            _settingsInner.target.transform.localScale = _baseScale * tweenValue;
            _tweenValue = tweenValue;
        }

        void tweenCompleteScalingComponent()
        {
            tweenComplete();
        }

        public override void forceComplete()
        {
            tweenProgressScalingComponent(settings.to);
            tweenComplete();
        }
    }
}
