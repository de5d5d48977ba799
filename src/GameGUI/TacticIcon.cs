/*
 * Shows a tactic button icon. It fades in through iTween, darkens while pressed, and on release
 * raises onUseTactic with tacticId and disables itself. Sprites are looked up by name in a sheet
 * loaded from Resources or in a cache that the caller supplies.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

namespace GameGUI
{
    public class TacticIcon : MonoBehaviour
        , IPointerDownHandler, IPointerUpHandler
        , IGUIView
    {
        #region Parameters

        public Image iconObject;
        /// <summary>
        /// Passed to onUseTactic on release.
        /// </summary>
        public int tacticId = 0;
        /// <summary>
        /// When false, presses neither tint the icon nor raise onUseTactic.
        /// </summary>
        public bool interactable = false;
        public float showTime;
        public float hideTime;
        public float showBlinkTime;
        public float blinkTime;
        public Vector3 pushedScale;
        public Vector3 activeScale;
        public GameObject particlePrefab;
        public Vector3 iconScale = Vector3.one;
        public bool hideOnAwake = true;

        public event Action<int> onUseTactic;

        private ParticleSystem _currentParticle;
        private Vector3 _defaultScale;

        private const string IconPath = "GUI/Sprites/icon_tactics";

        /// <summary>
        /// Loaded from Resources on first use unless setIconsCache has already supplied an array.
        /// </summary>
        private Sprite[] _tacticSprites
        {
            get
            {
                if (__tacticSprites == null)
                {
                    __tacticSprites = Resources.LoadAll<Sprite>(IconPath);
                }
                return __tacticSprites;
            }
        }
        private Sprite[] __tacticSprites;

        private Image _icon
        {
            get
            {
                if (__icon == null)
                {
                    // Falls back to the Image on this object when iconObject has not been
                    // assigned.
                    __icon = iconObject != null ? iconObject : GetComponent<Image>();
                }
                return __icon;
            }
        }
        private Image __icon;

        private CanvasGroup canvasGroup
        {
            get
            {
                if (_canvasGroup == null)
                {
                    _canvasGroup = GetComponent<CanvasGroup>();
                }
                return _canvasGroup;
            }
        }
        private CanvasGroup _canvasGroup;
        #endregion

        #region UnityEvents

        protected void Awake()
        {
            if (hideOnAwake)
            {
                hideComplete();
            }
            // The scale is captured after the optional hide, and show restores it each time.
            _defaultScale = transform.localScale;
        }

        public event Action<IGUIView> onReady;
        public event Action<IGUIView> onReadyOnce;

        public event Action<IGUIView> onClosed;
        #endregion

        #region Functions

        /// <summary>
        /// Lets several icons share one sprite array instead of each one loading the sheet.
        /// </summary>
        public void setIconsCache(Sprite[] tacticSprites)
        {
            __tacticSprites = tacticSprites;
        }

        public void setIcon(string iconName, int level)
        {
            // Sprites are named "<iconName>_<level>", e.g. "default_attack_1". If no sprite
            // matches, the icon's sprite is set to null.
            var icon = Array.Find(_tacticSprites, item => item.name == string.Format("{0}_{1}", iconName, level));
            _icon.sprite = icon;
        }

        public void show(string iconName, int level)
        {
            gameObject.SetActive(true);
            _icon.enabled = true;
            enabled = true;
            transform.localScale = _defaultScale;

            setIcon(iconName, level);
            // Alpha starts at zero; iTween then calls changeAlpha by name with values from 0 to 1
            // over showTime, without regard to time scale.
            changeAlpha(0f);
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", showTime,
                "onupdate", "changeAlpha", "ignoretimescale", true));
        }

        public void show()
        {
            show("default_attack", 1);
        }

        /// <summary>
        /// A selected icon with a particle prefab only hides its image and stays active; any other
        /// case deactivates the whole object.
        /// </summary>
        public void hide(bool isSelected)
        {
            if (isSelected)
            {
                if (particlePrefab != null)
                {
                    _icon.enabled = false;
                }
            }
            else
            {
                hideComplete();
            }
        }

        public void onBackButton()
        {

        }

        public void blinkShow(string iconName)
        {
        }

        private void blinkShowComplete()
        {
            // Fades from 1 to 0 over the blink time remaining after showBlinkTime, then hides
            // through hideComplete.
            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", blinkTime - showBlinkTime, "easetype", iTween.EaseType.easeOutQuart,
                "onupdate", "changeAlpha", "oncomplete", "hideComplete", "ignoretimescale", true));
        }

        /// <summary>
        /// Besides deactivating the object, this destroys the current particle effect if there is
        /// one.
        /// </summary>
        private void hideComplete()
        {
            gameObject.SetActive(false);
            if (_currentParticle != null)
            {
                Destroy(_currentParticle.gameObject);
            }
        }

        private void changeAlpha(float newAlpha)
        {
            canvasGroup.alpha = newAlpha;
        }

        #endregion

        #region EventTrigges

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!interactable)
            {
                return;
            }
            iconObject.color = new Color(0.7f, 0.7f, 0.7f);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!interactable)
            {
                return;
            }
            iconObject.color = new Color(1f, 1f, 1f);
            if (onUseTactic != null) onUseTactic(tacticId);
            // Disabling the component marks the tactic as used; show enables it again.
            enabled = false;
        }
        #endregion

        public bool isReady
        {
            get { return true; }
        }

        /// <summary>
        /// Follows the object's own active flag, which hideComplete clears.
        /// </summary>
        public bool isShowed
        {
            get { return gameObject.activeSelf; }
        }

        public void hide()
        {
            hide(false);
        }

        public void close()
        {
            hideComplete();
        }

        string IGUIView.name
        {
            get { return name; }
            set { name = value; }
        }

        T IGUIView.GetComponent<T>()
        {
            return GetComponent<T>();
        }
    }
}
