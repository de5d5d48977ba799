/*
 * MonoBehaviour base for GUI screens. It tracks whether the screen has started and was hidden on
 * purpose, and raises ready and closed events. Start marks it ready and calls TryReady, which
 * fires the one-shot handlers and then the repeating ones. close deactivates the object at once
 * and leaves destruction to a coroutine on the shared thread helper, and OnDestroy fires onClosed.
 */
using UnityEngine;
using System.Collections;
using System;
using Common;
using System.Collections.Generic;

namespace GameGUI
{
    public class GUIView : MonoBehaviour, IGUIView
    {
        public virtual string name
        {
            get
            {
                return gameObject.name;
            }
            set
            {
                gameObject.name = value;
            }
        }

        /// <summary>
        /// Services resolved lazily through `LazyInjection`, for use by subclasses.
        /// </summary>
        protected readonly LazyInjection<IGUIManager> guiManager = new LazyInjection<IGUIManager>();
        protected readonly LazyInjection<IGUILoader> guiLoader = new LazyInjection<IGUILoader>();
        protected readonly LazyInjection<Platform.IPlatformStuff> platform = new LazyInjection<Platform.IPlatformStuff>();

        public event Action<IGUIView> onReady;
        public event Action<IGUIView> onReadyOnce;
        public event Action<IGUIView> onClosed;

        public bool isShowed
        {
            get
            {
                // `this != null` uses Unity's destroyed-object check. A view counts as hidden when
                // it is inactive or was hidden through `hide`.
                return this != null && gameObject.activeSelf && !_isHidden;
            }
        }
        public virtual bool isReady
        {
            get
            {
                return _isStarted;
            }
        }

        protected bool _isHidden;
        private bool _isStarted;

        private GUILocalized _localization;
        public GUILocalized localization
        {
            get
            {
                // Cached after the first successful lookup. While the component is absent, each
                // access looks again.
                if (_localization == null)
                    _localization = GetComponent<GUILocalized>();
                return _localization;
            }
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            _isStarted = true;

            TryReady();
        }

        protected virtual void OnDestroy()
        {
            if (onClosed != null)
            {
                // Fires at most once, because the handlers are cleared after the call.
                onClosed(this);
                onClosed = null;
            }
        }

        public virtual void show()
        {
            _isHidden = false;
            gameObject.SetActive(true);
        }

        public virtual void hide()
        {
            _isHidden = true;
            gameObject.SetActive(false);
        }

        public virtual void close()
        {
            if (this == null || gameObject == null)
                return;

            // Deactivated right away. Destruction runs from a coroutine on the thread helper,
            // since an inactive object cannot run its own coroutines.
            gameObject.SetActive(false);
            var helper = TheGame.ioc.getClass<IHomeThreadHelper>();
            helper.executeCoroutine(DisableAndDestroy());
        }

        public virtual void onBackButton()
        {
        }

        protected virtual void TryReady()
        {
            if (!isReady)
                return;

            if (onReadyOnce != null)
            {
                // Cleared before the call, so each one-shot handler runs once. Handlers added
                // during the call wait for a later TryReady.
                var d = onReadyOnce;
                onReadyOnce = null;
                d(this);
            }

            if (onReady != null)
                onReady(this);
        }

        private IEnumerator DisableAndDestroy()
        {
            if(this == null || this.gameObject == null)
                yield break;
            
            Destroy(gameObject);
        }

        T IGUIView.GetComponent<T>()
        {
            return GetComponent<T>();
        }
    }
}
