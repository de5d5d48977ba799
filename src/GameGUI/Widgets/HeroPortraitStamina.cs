/*
 * Shows a hero's stamina under its portrait as a row of pips, one per battle's worth of stamina,
 * plus a recovery countdown or on-duty label and a red tint that fades as recovery completes. init
 * places the row below the portrait and below any experience bar. OnEnable polls the initialized
 * property each frame; that property grows the pip pool, waits for the first pip's Animator and
 * runs initialUpdate once to snap pips and the overall Animator into place. update then marks
 * active pips, sets the timer text and, when no comparison hero is set, waits for the pip blink
 * animations to end before telling the portrait that stamina has appeared.
 */
namespace GameGUI.Widgets
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Data;
    using Data.GameObjects;
    using Game;
    using Game.Quest;
    using Server;
    using Platform;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class HeroPortraitStamina : MonoBehaviour
    {
        public const string BlinkInState = "BlinkIn";
        public const string BlinkOutState = "BlinkOut";
        private const string PartActive = "Active";

        private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
        private readonly LazyInjection<IServerTime> _serverTime = new LazyInjection<IServerTime>();
        private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();

        public Action<HeroPortraitStamina> onAfterInitialUpdate;

        [SerializeField]
        private TextMeshProUGUI _recoveryText;
        [SerializeField]
        private CanvasGroup _recoveryGroup;
        [SerializeField]
        private LayoutGroup _staminaContainer;
        [SerializeField]
        private Image _staminaPartPrefab;

        /// <summary>
        /// Set by init; makes the last active pip cycle, which is the pip cycledStaminaPart finds.
        /// </summary>
        private bool _flashLastPart;
        private bool _initialUpdateDone;
        private int _battleStaminaCost;

        public HeroPortrait portrait { get; private set; }
        private PlayerHero hero { get { return (PlayerHero) portrait.hero; } }

        /// <summary>
        /// -1 means not applied yet; it lies outside the clamped 0..1 range, so the next set of
        /// recovered goes through.
        /// </summary>
        private float _recovered = -1;

        /// <summary>
        /// Pooled pip animators; the pool only grows, and pips beyond the current count are
        /// deactivated.
        /// </summary>
        private List<Animator> _staminaParts = new List<Animator>();

        public Animator cycledStaminaPart
        {
            get
            {
                return _staminaParts
                    .Find(item => item.GetBool("Cycle"));
            }
        }

        public bool initialized
        {
            // Reading this has effects: it creates or hides pips for MaxStamina and, on the first
            // true result after _initialUpdateDone was cleared, runs initialUpdate.
            get
            {
                if (portrait == null || hero == null)
                    return false;

                setStaminaParts(toStaminaParts(hero.goHero.MaxStamina));
                // When the row is visible, waits until the first pip's Animator is initialized,
                // because initialUpdate forces pip states.
                if (_staminaContainer.gameObject.activeSelf && !_staminaParts[0].isInitialized)
                    return false;

                if (!_initialUpdateDone)
                {
                    _initialUpdateDone = true;
                    initialUpdate();
                }

                return true;
            }
        }

        private void Awake()
        {
            // The template pip stays hidden; visible pips are copies made in setStaminaParts.
            _staminaPartPrefab.gameObject.SetActive(false);
            _battleStaminaCost = TheGame.ioc.getClass<IHeroesLibrary>(false).battleStaminaCost;
        }

        private void OnEnable()
        {
            // Cleared so pip states are snapped again after each activation.
            _initialUpdateDone = false;
            StartCoroutine(waitInitializedAndUpdate());
        }

        public static HeroPortraitStamina prefab()
        {
            return Resources.Load<HeroPortraitStamina>("GUI/Widgets/HeroPortraitStamina");
        }

        public HeroPortraitStamina init(HeroPortrait portrait, bool flashLastPart = false, float margin = 4f)
        {
            this.portrait = portrait;
            _flashLastPart = flashLastPart;

            GUIUtils.defaults(this, portrait.transform);
            GUIUtils.fillParent(GetComponent<RectTransform>());
            portrait.stamina = this;

            var portraitButtonExtended = portrait.GetComponent<ButtonExtended>();
            portraitButtonExtended.addTargetGraphic(_recoveryText);

            var staminaContainerRectTransform = _staminaContainer.GetComponent<RectTransform>();
            var staminaContainerHeight = staminaContainerRectTransform.rect.height;

            var portraitExperienceHeight = portrait.experience == null ? 0 : portrait.experience.GetComponent<RectTransform>().rect.height;

            // Example: margin 4, experience bar 20 and row 10 give offsetMax.y = -24 and
            // offsetMin.y = -34, keeping the row's height. The experience bar only counts if it
            // was registered on the portrait before this runs.
            staminaContainerRectTransform.offsetMin = new Vector2(0, -margin - portraitExperienceHeight - staminaContainerHeight);
            staminaContainerRectTransform.offsetMax = new Vector2(0, -margin - portraitExperienceHeight);

            return this;
        }

        public void Clear()
        {
            // Back to the unapplied marker, so the next recovered value is applied even if it
            // equals the last one.
            _recovered = -1;
        }

        public void update(bool heroNameChanged)
        {
            if (heroNameChanged)
            {
                // A new hero makes the next initialized check run initialUpdate again.
                _initialUpdateDone = false;
            }

            if (!initialized)
                return;

            var hero = this.hero;
            var partsAll = toStaminaParts(hero.goHero.MaxStamina);
            var partsActive = toStaminaParts(hero.stamina);

            // The row is hidden for locked heroes and until the tutorial is finished, yet the pip
            // parameters below are still set.
            if (hero.isLocked() || !_playerState.instance.state.getGlobalFlag(GlobalFlags.tutorial_finished))
            {
                _staminaContainer.gameObject.SetActive(false);
            }
            else
            {
                _staminaContainer.gameObject.SetActive(true);
                setStaminaParts(partsAll);
            }

            for (var i = 0; i < partsAll; i++)
            {
                // The Active flag selects BlinkIn or BlinkOut for each pip; pooled pips past
                // partsAll are left untouched.
                _staminaParts[i].SetBool(PartActive, i < partsActive);
            }

            // Only a portrait without a comparison hero reports StaminaAppeared.
            if (portrait.heroTo == null)
            {
                StartCoroutine(waitAnimationTellStaminaAppeared());
            }

            if (!hero.isLocked())
            {
                GetComponent<Animator>().SetBool("Recovering", hero.isRecovering());
            }

            var firstPartImage = _staminaParts[0].GetComponent<Image>();
            // When exactly one pip (one battle) remains, the first pip takes the warning color.
            firstPartImage.color = (partsActive == 1 ? GUIConstant.ColorWarning : Color.white);

            if (hero.isOnDuty())
            {
                _guiTimer.instance.tryRemoveTimer(_recoveryText);
                _recoveryText.text = TheGame.ioc.getClass<ILocalization>(false).localizedOrKey("dialog/general/on_duty");
                _recoveryGroup.alpha = 1;
                _recoveryGroup.gameObject.SetActive(true);
            }
            else
            {
                // Otherwise the recovery text becomes a countdown, from server time, to the next
                // stamina point.
                _guiTimer.instance.createUpdateTimer(GUITimerSettings.fromDuration(_recoveryText, hero.timeUntilNextStamina(_serverTime.instance)));
            }
        }

        private IEnumerator waitInitializedAndUpdate()
        {
            while (!initialized)
            {
                yield return null;
            }
            update(false);
        }

        private void initialUpdate()
        {
            var hero = this.hero;
            var partsAll = toStaminaParts(hero.goHero.MaxStamina);
            // Integer division: MaxStamina 30 with a cost of 10 gives 3 pips, and stamina 25 gives
            // 2 active.
            var partsActive = toStaminaParts(hero.stamina);

            for (var i = 0; i < partsAll; i++)
            {
                var part = _staminaParts[i];
                // forceState jumps to the state instead of waiting for a transition, so a newly
                // shown portrait shows the current values at once.
                part.forceState(i < partsActive ? BlinkInState : BlinkOutState);
            }

            GetComponent<Animator>().forceState(hero.isLocked() ? "Locked" : hero.isRecovering() ? "Recovering" : "Recovered");

            if (_flashLastPart && partsActive > 0)
            {
                _staminaParts[partsActive - 1].SetBool("Cycle", true);
            }

            // Reset and then set so the setter runs even if _recovered already held that value: 0
            // while recovering, 1 when recovered.
            _recovered = -1;
            recovered = hero.isRecovering() ? 0 : 1;

            if (onAfterInitialUpdate != null)
            {
                onAfterInitialUpdate(this);
            }
        }

        private void setStaminaParts(int partsAll)
        {
            var portraitButtonExtended = portrait.GetComponent<ButtonExtended>();

            // Creates copies only for missing pips; each is added to the portrait's button as a
            // target graphic so pips tint on portrait presses.
            for (var i = _staminaParts.Count; i < partsAll; i++)
            {
                var part = GUIUtils.dupe(_staminaPartPrefab);
                var partAnimator = part.GetComponent<Animator>();
                portraitButtonExtended.addTargetGraphic(part);
                _staminaParts.Add(partAnimator);
            }

            for (var i = 0; i < _staminaParts.Count; i++)
            {
                _staminaParts[i].gameObject.SetActive(i < partsAll);
            }
        }

        private IEnumerator waitAnimationTellStaminaAppeared()
        {
            var _animating = true;
            // Each frame the pips are checked in order: an uninitialized Animator ends the wait at
            // once, a pip not yet at the end of the state its Active flag calls for sends the
            // check to the next frame, and reaching the last pip ends the wait.
            while (_animating)
            {
                yield return null;
                for (var i = 0; i < _staminaParts.Count; i++)
                {
                    var part = _staminaParts[i];
                    if (!part.isInitialized)
                    {
                        _animating = false;
                        break;
                    }

                    var active = part.GetBool(PartActive);
                    var stateInfo = part.GetCurrentAnimatorStateInfo(0);
                    if (stateInfo.normalizedTime < 1 || !stateInfo.IsName(active ? BlinkInState : BlinkOutState))
                        break;

                    if (i == _staminaParts.Count - 1)
                    {
                        _animating = false;
                    }
                }
            }
            portrait.GetComponent<Animator>().SetBool("StaminaAppeared", true);
            portrait.checkRunUpdateStamina();
        }

        public float recovered
        {
            get
            {
                return _recovered;
            }
            set
            {
                // Ignored while on duty or locked, so the on-duty label that update shows keeps
                // its full opacity.
                if (hero.isOnDuty() || hero.isLocked())
                    return;

                value = Mathf.Clamp(value, 0, 1);
                if (Mathf.Approximately(value, _recovered))
                    return;

                // Example: value 0.25 gives alpha 0.75, the group stays visible and the portrait
                // is colorized red at 0.75; value 1 gives alpha 0, which hides the group, and
                // colorizes with amount 0.
                var x = 1 - value;
                _recoveryGroup.alpha = x;
                _recoveryGroup.gameObject.SetActive(x > 0);
                portrait.colorize(Color.red, x);

                _recovered = value;
            }
        }

        /// <summary>
        /// Rounds down to whole battles; stamina below one battle's cost gives 0 pips.
        /// </summary>
        private int toStaminaParts(int stamina)
        {
            return stamina / _battleStaminaCost;
        }
    }
}
