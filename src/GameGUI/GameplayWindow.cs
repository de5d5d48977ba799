/*
 * Base behaviour for GUI dialogs: show, hide and close with a fade, plus a scale for full-screen
 * windows. A SafeTimeCounter blocks non-forced closes and OK/Cancel handling until it reports
 * safe. show raises onShow, starts the timer and shows the base view, then plays the appear
 * animation, whose completion raises onShown. close runs closeImpl and onClosing once and then
 * fades out before calling base.close. okHandle and cancelHandle close the dialog first and only
 * then raise onOk or onCancel. GameplayWindow and BulkyWindow only change the UI mode or the
 * cleanup flag.
 */
using System;
using GameGUI.Animations;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI {
    /// <summary>
    /// Besides its UI mode, a GameplayWindow is treated as not full-screen in Awake, so it only
    /// fades and uses easeOutCubic on appear.
    /// </summary>
    public abstract class GameplayWindow: GUIDialog {
        public override UIMode uiMode { get { return UIMode.Background_Labels; } }
    }

    // Для больших окон, которые могут занимать весь экран
    // При переходах загрузка и выгрузка которых будет лагать
    public abstract class BulkyWindow : GUIDialog {
        public override bool isCleanup { get { return true; } }
    }

    public abstract class GUIDialog: GUIView, IGUIDialog {
        private const float FadeInTime = 0.15f;
        /// <summary>
        /// Half of FadeInTime, that is 0.15 / 2 = 0.075 seconds, and used for the disappear fade;
        /// the disappear scale still runs for the full FadeInTime.
        /// </summary>
        public const float FadeOutTime = FadeInTime/2;
        
        [SerializeField] private GameObject _loading;
        [SerializeField] protected Button _closeButton;
        
        /// <summary>
        /// Set in Awake to true for every dialog that is not a GameplayWindow; it chooses the
        /// appear easing and turns on the scale animations.
        /// </summary>
        private bool _isFullScreenWindow;
        private bool _playedAppearAnimation;

        /// <summary>
        /// Default blur: farEnd 0.003 and farMaxCoC 1, with farStart 0.002 taken from BlurSettings.
        /// </summary>
        private readonly BlurSettings _blurSettings = new BlurSettings(0.003f, 1);
        private readonly LazyInjection<IGUIAnimation> _guiAnimation = new LazyInjection<IGUIAnimation>();
        /// <summary>
        /// Restarted on each show; until isSafe is true, close without force, okHandle and
        /// cancelHandle all return without acting.
        /// </summary>
        protected SafeTimeCounter _safeTimer = new SafeTimeCounter();

        public Action<GUIDialog> onShow { get; set; }
        public Action<GUIDialog> onShown { get; set; }
        public Action<GUIDialog> onHide { get; set; }
        /// <summary>
        /// Raised at most once per subscription, because close sets it to null right after invoking
        /// it.
        /// </summary>
        public event Action<IGUIDialog> onClosing;
        
        public event Action onOk;
        public event Action onCancel;

        /// <summary>
        /// Set by show(bool); while it is true, hide returns at once without raising onHide.
        /// </summary>
        public bool isModal { get; set; }

        public virtual bool hidePrevious { get { return true; } }
        public virtual BlurSettings blurSettings { get { return _blurSettings; } }
        public virtual UIMode uiMode { get { return UIMode.Blur_Pause_Background_CameraOff; } }
        public virtual bool isCleanup { get { return false; } }
        
        public SafeTimeCounter safeTimer { get { return _safeTimer; } }
        public override bool isReady { get { return base.isReady; } }

        public bool loadingActive {
            // Setter only, and it does nothing when no loading object is assigned.
            set {
                if (_loading != null) {
                    _loading.SetActive(value);
                }
            }
        }

        protected virtual bool _allowAnimation { get { return true; } }
        
        protected override void Awake() {
            base.Awake();
            
            if (_closeButton != null) {
                _closeButton.onClick.AddListener(close);
            }
            
            _isFullScreenWindow = !(this is GameplayWindow);
        }
        
        public override void show() {
            show(isModal);
        }
        
        /// <summary>
        /// The modal flag is stored before the early return, so calling show on a window that is
        /// already showing still changes isModal.
        /// </summary>
        public virtual void show(bool isModal) {
            this.isModal = isModal;
            
            if (isShowed) {
                return;
            }

            if (onShow != null) {
                onShow(this);
            }
            _safeTimer.start();
            base.show();
            
            if (_allowAnimation) {
                // onShown is tied to the end of the fade, not to the optional scale; when
                // animation is off, it is raised at once instead.
                playAppearAnimation(() => {
                    if (onShown != null) {
                        onShown(this);
                    }
                });
            } else if (onShown != null) {
                onShown(this);
            }

            TryReady();
        }

        /// <summary>
        /// Modal dialogs ignore hide; for the rest, onHide is raised before base.hide.
        /// </summary>
        public override void hide() {
            if (isModal) {
                return;
            }

            if (onHide != null) {
                onHide(this);
            }
            
            base.hide();
        }
        
        public override void close() {
            close(false);
        }

        /// <summary>
        /// Invokes the close button's own onClick, so Back behaves exactly like tapping it, but
        /// only when that button exists and is active in the hierarchy.
        /// </summary>
        public override void onBackButton() {
            if (_closeButton != null && _closeButton.gameObject.activeInHierarchy) {
                _closeButton.onClick.Invoke();
            }
        }

        /// <summary>
        /// closeImpl and onClosing run only when onClosing has subscribers, and closeImpl runs
        /// before them.
        /// </summary>
        public void close(bool force, bool withAnimation = true) {
            if (!force && !_safeTimer.isSafe) {
                return;
            }

            if (onClosing != null) {
                closeImpl();
                
                onClosing(this);
                onClosing = null;
            }

            // Unity's overloaded null check catches a window that was destroyed in the meantime,
            // for example by an onClosing handler, and then skips both the animation and
            // base.close.
            if (this == null || gameObject == null) {
                return;
            }
            
            if (_allowAnimation && withAnimation) {
                // base.close is passed as the completion callback, so it runs only when the
                // fade-out finishes.
                playDisappearAnimation(base.close);
            } else {
                base.close();
            }
        }

        /// <summary>
        /// Closes before raising onOk, so onOk handlers see a dialog that is already closing; close
        /// repeats the safe-timer check, which has already passed here.
        /// </summary>
        public virtual void okHandle() {
            if (!_safeTimer.isSafe) {
                return;
            }
            
            close();
            executeOkEvent();
        }
        
        public virtual void cancelHandle() {
            if (!_safeTimer.isSafe) {
                return;
            }
            
            close();
            executeCancelEvent();
        }

        /// <summary>
        /// The fade and the optional scale both last 0.15 seconds. Full-screen windows also grow
        /// from 0.5 to 1 and use easeInCubic; other windows only fade, with easeOutCubic.
        /// </summary>
        private void playAppearAnimation(Action onComplete) {
			_guiAnimation.instance.fadeObject(new FaderSettings {
				target = gameObject,
				time = FadeInTime,
				isFadeIn = true,
                easeType = _isFullScreenWindow ? iTween.EaseType.easeInCubic : iTween.EaseType.easeOutCubic,
                onComplete = onComplete
			});

            if (_isFullScreenWindow) {
                _guiAnimation.instance.scaleObject(new ScalingSettings() {
                    target = gameObject,
                    time = FadeInTime,
                    from = 0.5f,
                    to = 1
                });
            }
        }

        /// <summary>
        /// The fade lasts 0.075 seconds, but the full-screen scale from 1 to 1.2 lasts 0.15
        /// seconds. The completion callback is attached to the fade, so it fires about halfway
        /// through the scale.
        /// </summary>
        private void playDisappearAnimation(Action onComplete) {
			_guiAnimation.instance.fadeObject(new FaderSettings {
				target = gameObject,
				isFadeIn = false,
				time = FadeOutTime,
                onComplete = onComplete
			});

            if (_isFullScreenWindow) {
                _guiAnimation.instance.scaleObject(new ScalingSettings() {
                    target = gameObject,
                    time = FadeInTime,
                    from = 1f,
                    to = 1.2f
                });
            }
        }

        protected void executeOkEvent() {
            if (onOk != null) {
                onOk();
            }
        }
        
        private void executeCancelEvent() {
            if (onCancel != null) {
                onCancel();
            }
        }

        /// <summary>
        /// Hook for subclasses; close calls it before raising onClosing, and only when onClosing
        /// has subscribers.
        /// </summary>
        protected virtual void closeImpl() {}
    }
}
