/*
 * Shows a modal dialogue bubble. The speaker's hero model is loaded under the camera's "Actor_1"
 * or "Actor_2" child, and each frame the bubble is placed next to the hero's head. Text types out
 * through iTween. A click or key press first completes the text and then closes the dialogue,
 * while two presses within half a second skip all remaining talks.
 */
using System;
using Core;
using UnityEngine;
using UnityEngine.UI;
using Platform;

namespace GameGUI
{
    public class Talk : GUIDialog
    {
        public Action onSkipped;
        public Action onSkippedAll;

        public Text textObj;
        /// <summary>
        /// Zero shows the whole text at once; otherwise it is the iTween speed for revealing
        /// characters.
        /// </summary>
        public float showTextSpeed;
        public Vector2 leftPosition;
        public Vector2 leftOffset;
        public Vector2 rightPosition;
        public Vector2 rightOffset;
        public HorizontalLayoutGroup layout;

        private string _textToShow;
        private GameObject _currentHero;
        private Transform _heroHead;
        private bool _isPlayer;
        private bool _isNeutral;
        private bool _isAnimateStopped;

        private RectTransform _rectTransform
        {
            get
            {
                if (__rectTransform == null)
                {
                    __rectTransform = GetComponent<RectTransform>();
                }
                return __rectTransform;
            }
        }
        private RectTransform __rectTransform;

        private RectTransform _parentCanvasRT
        {
            get
            {
                if (__parentCanvasRT == null)
                {
                    var parentCanvas = transform.GetComponentInParent<Canvas>();
                    if (parentCanvas != null)
                    {
                        __parentCanvasRT = parentCanvas.GetComponent<RectTransform>();
                    }
                }
                return __parentCanvasRT;
            }
        }
        private RectTransform __parentCanvasRT;

        /// <summary>
        /// Holds the time of the last skip press, which is shared between Talk instances so a quick
        /// double press can span two talks.
        /// </summary>
        private LazyInjection<IGlobalBuffer> _globalBuffer = new LazyInjection<IGlobalBuffer>();
        private LazyInjection<ILog> _log = new LazyInjection<ILog>();

        private readonly BlurSettings _currentBlurSettings = new BlurSettings(0.14f, 0.7f);

        public override UIMode uiMode
        {
            get { return UIMode.Dialog | UIMode.Modal; }
        }

        public override BlurSettings blurSettings
        {
            get { return _currentBlurSettings; }
        }

        protected override bool _allowAnimation
        {
            get { return false; }
        }

        public virtual void show(bool isPlayer, bool isNeutral, string animation, string heroId, string text)
        {
            show();

            // Set after show(), overriding whatever the base show left in isModal.
            isModal = true;

            _isPlayer = isPlayer;
            _isNeutral = isNeutral;

            _textToShow = text;

            showTalkHero(heroId, animation);

            // This fixed side position is used only until updateTalkPosition finds a hero head to
            // follow.
            _rectTransform.anchoredPosition = _isPlayer ? leftPosition : rightPosition;
            layout.childAlignment = _isPlayer ? TextAnchor.UpperLeft : TextAnchor.UpperRight;

            var localEulerAngles = layout.transform.localEulerAngles;
            // The non-player side mirrors the layout by turning it 180 degrees about Y; the text
            // gets the same rotation.
            localEulerAngles.y = _isPlayer ? 0 : 180;
            layout.transform.localEulerAngles = localEulerAngles;
            textObj.transform.localEulerAngles = localEulerAngles;

            updateTalkPosition();

            animateText();
        }

        void Update()
        {
            if (UnityEngine.Input.GetMouseButtonDown(0) || UnityEngine.Input.anyKeyDown)
            {
                object lastTimeClickObj = _globalBuffer.instance.getDataOfType<object>(GlobalBufferType.LastTimeTalkSkipClick);
                // A second press less than 0.5 s after the stored one counts as skip-all;
                // onSkippedAll is cleared so that it runs only once.
                if (lastTimeClickObj != null && Mathf.Abs(Time.unscaledTime - (float)lastTimeClickObj) < 0.5f)
                {
                    if (onSkippedAll != null)
                    {
                        onSkippedAll();
                        onSkippedAll = null;
                    }
                    close(true, false);

                    return;
                }

                // Every press is stored, so the next press is measured against this one.
                _globalBuffer.instance.setDataOfType(GlobalBufferType.LastTimeTalkSkipClick, Time.unscaledTime);

                // A running tween means the text is still typing: the first press completes it and
                // raises onSkipped. Later presses close the dialogue.
                if (gameObject.GetComponent<iTween>() != null && !_isAnimateStopped)
                {
                    iTween.Stop(gameObject);
                    showText(_textToShow.Length);
                    if (onSkipped != null)
                    {
                        onSkipped();
                    }
                    _isAnimateStopped = true;
                }
                else
                {
                    close();
                }
            }

            updateTalkPosition();
        }

        private void animateText()
        {
            if (Mathf.Abs(showTextSpeed) < Mathf.Epsilon)
            {
                // Reveals the entire text in one step.
                showText(_textToShow.Length);
            }
            else
            {
                // Tweens a character count from 0 to the text length at showTextSpeed and passes
                // each value to showText by name.
                iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", _textToShow.Length, "speed", showTextSpeed, "easetype", iTween.EaseType.linear, "onupdate", "showText", "ignoretimescale", true));
            }
        }

        private void showText(int charCount)
        {
            textObj.text = _textToShow.Substring(0, charCount);
        }

        /// <summary>
        /// Converts the head's viewport position to parent-canvas units and adds the side's offset.
        /// For example, (0.3, 0.6) on a 1280x720 canvas with offset (50, 20) gives (434, 452).
        /// Nothing moves unless a hero, its head and a parent canvas all exist.
        /// </summary>
        private void updateTalkPosition()
        {
            if (_currentHero != null && _heroHead != null && _parentCanvasRT != null)
            {
                var camera = CameraHelper.getMainCamera();
                if (camera != null)
                {
                    var newPos = camera.WorldToViewportPoint(_heroHead.position);
                    Vector2 offset = _isPlayer ? leftOffset : rightOffset;
                    var anchoredPos = new Vector3(_parentCanvasRT.sizeDelta.x * newPos.x + offset.x,
                                            _parentCanvasRT.sizeDelta.y * newPos.y + offset.y, 0);
                    _rectTransform.anchoredPosition = anchoredPos;
                }
                else
                {
                    const string LogTag = "Talk";
                    _log.instance.LogError(LogTag, "There are no main camera (updateTalkPosition)");
                }
            }


        }

        private void showTalkHero(string heroId, string animationName)
        {
            var camera = CameraHelper.getMainCamera();
            if (camera == null)
            {
                const string LogTag = "Talk";
                _log.instance.LogError(LogTag, "There are no main camera (showTalkHero)");
                return;
            }

            // When the actor slot is missing, no hero is loaded and the bubble keeps its fixed
            // side position.
            var actor = SceneUtils.findChildRecursive(camera.transform, _isPlayer ? "Actor_1" : "Actor_2");
            if (actor != null)
            {
                var objectFactory = TheGame.ioc.getClass<Game.IResourcesObjectFactory>();
                _currentHero = objectFactory.loadObject(Game.ResourceType.Hero, heroId);
                _currentHero.transform.SetParent(actor.transform);
                // Position, rotation and scale are reset so that the hero takes the slot's
                // placement exactly.
                _currentHero.transform.localPosition = Vector3.zero;
                _currentHero.transform.localEulerAngles = Vector3.zero;
                _currentHero.transform.localScale = Vector3.one;
                var heroController = _currentHero.GetComponent<HeroController>();
                const string LogTag = "Talk";
                _log.instance.Log(LogTag, string.Format("Animation name: {0}", animationName));
                heroController.playAnimation(animationName, HeroController.HeroType.Talk);
                heroController.setEnhance(0);
                // Found by name, and used by updateTalkPosition as the point the bubble follows.
                _heroHead = SceneUtils.findChildRecursive(_currentHero.transform, "head");
            }
        }

        /// <summary>
        /// Destroys the loaded hero model whenever the dialogue closes.
        /// </summary>
        protected override void closeImpl()
        {
            destroyHero();
        }

        private void destroyHero()
        {
            if (_currentHero != null)
            {
                Destroy(_currentHero.gameObject);
                _heroHead = null;
            }
        }

    }
}
