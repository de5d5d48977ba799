/*
 * Draws the experience bar that hangs below a hero portrait: a rarity-tinted frame, a base slider
 * for stored experience, an additional slider that fills while experience is added, a
 * "current/max" label, and lock and upgrade-arrow markers. init attaches the bar to a
 * HeroPortrait, sizes it under the portrait's bottom edge and adds its graphics to the portrait's
 * button. On each activation, OnEnable refreshes bars and label and picks an Animator state, but
 * only once the portrait has a hero and the Animator is ready. When the portrait compares a hero
 * with a later version of the same hero (heroTo), the gained experience is counted up through
 * IGUIAnimation.changeNumber.
 */
namespace GameGUI.Widgets
{
    using System;
    using Animations;
    using Common;
    using Data.GameObjects;
    using Game;
    using Platform;
    using UnityEngine;
    using UnityEngine.UI;

    public class HeroPortraitExperience : MonoBehaviour
    {
        /// <summary>
        /// Used as both slider max and slider value at maximum level, so the bar reads full with a
        /// ratio of 1/1.
        /// </summary>
        private const int MaximumLevelSliderValue = 1;
        private readonly LazyInjection<IGUIAnimation> _guiAnimation = new LazyInjection<IGUIAnimation>();
        private readonly LazyInjection<IHeroesLibrary> _heroesLibrary = new LazyInjection<IHeroesLibrary>();

        /// <summary>
        /// Fires once per enable, at the end of the first showAnimations call; OnEnable clears
        /// _initialUpdateDone so it can fire again after the next activation.
        /// </summary>
        public Action<HeroPortraitExperience> onAfterInitialUpdate;
        public Action onExperienceAnimationComplete;

        [SerializeField]
        private Sprite[] _backgrounds;
        [SerializeField]
        private Image _background;
        [SerializeField]
        private Image _frame;
        [SerializeField]
        private Image _sliderFill;
        [SerializeField]
        private Image _sliderFillAdditional;
        [SerializeField]
        private Slider _slider;
        [SerializeField]
        private Slider _sliderAdditional;
        [SerializeField]
        private Text _expText;
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private GameObject _lock;
        [SerializeField]
        private GameObject _arrow;

        /// <summary>
        /// Cached in OnEnable; at maximum level both sliders read full and the label shows MAX
        /// instead of a number.
        /// </summary>
        private bool _isMaximumLevel;
        private bool _initialUpdateDone;

        public HeroPortrait portrait { get; private set; }
        private PlayerHero hero { get { return (PlayerHero) portrait.hero; } }
        private PlayerHero heroTo { get { return (PlayerHero) portrait.heroTo; } }

        private bool initialized
        {
            // Requires a portrait whose hero is set and an Animator that has been initialized;
            // until then OnEnable skips the whole refresh.
            get
            {
                if (portrait == null || hero == null)
                    return false;

                if (!_animator.isInitialized)
                    return false;

                return true;
            }
        }

        public static HeroPortraitExperience prefab()
        {
            return Resources.Load<HeroPortraitExperience>("GUI/Widgets/HeroPortraitExperience");
        }

        #region MonoBehaviour

        /// <summary>
        /// Runs on each activation, including the off/on toggle done by update(bool), so that
        /// toggle is what re-reads experience and replays the state animations.
        /// </summary>
        private void OnEnable()
        {
            _initialUpdateDone = false;

            if (!initialized)
            {
                return;
            }

            _isMaximumLevel = hero.isMaximumLevel(_heroesLibrary.instance);
            update(hero.goHero.Rarity, hero.exp, hero.goHero.ExpToLevelUp);
            showAnimations();
        }

        #endregion

        /// <summary>
        /// Anchors stretch the widget along the portrait's bottom edge; the offsets keep its
        /// current height and push it down so it overlaps the portrait by 1 unit. Example: height
        /// 20 gives offsetMin.y = -19 and offsetMax.y = 1.
        /// </summary>
        public HeroPortraitExperience init(HeroPortrait target)
        {
            portrait = target;
            GUIUtils.defaults(this, target.transform);
            var myRectTransform = GetComponent<RectTransform>();
            myRectTransform.anchorMin = Vector2.zero;
            myRectTransform.anchorMax = new Vector2(1f, 0f);
            myRectTransform.offsetMin = new Vector2(0f, -myRectTransform.rect.height + 1f);
            myRectTransform.offsetMax = new Vector2(0f, 1f);

            addPortraitTargetGraphic();

            // Registered on the portrait so HeroPortraitStamina.init can read this bar's height
            // and place the stamina row below it.
            target.experience = this;

            return this;
        }

        public void update(bool heroNameChanged)
        {
            // Deactivating and reactivating makes OnEnable run again, which rebuilds sliders, text
            // and animator state from the current hero.
            gameObject.SetActive(false);

            if (heroNameChanged)
            {
                // For a changed hero, running number tweens on this object are stopped first, so a
                // count-up for the old hero cannot keep writing into the bars.
                _guiAnimation.instance.stopAnimationRecursive(gameObject);
            }

            // The arrow is shown only when no comparison hero (heroTo) is set and the hero can be
            // upgraded.
            var upgradable = heroTo == null && hero.isUpgradable(_heroesLibrary.instance);

            _lock.SetActive(hero.isLocked());
            _arrow.SetActive(upgradable);

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Counts from start to start + added, writing the label and the additional slider on each
        /// step while the base slider stays at start; handlers chained on below run after the first
        /// onChange handler, in the order they are added.
        /// </summary>
        public void animateExperience(int start, int added)
        {
            // Cleared so the upgradable state is recomputed from the additional slider during the
            // count.
            _animator.SetBool("upgradable", false);

            setExperienceSlider(start);
            setExperienceText(start);

            // Duration grows with the amount but is held between 2 and 3.5 seconds: added 14 gives
            // 1, raised to 2; added 42 gives 3; added 70 gives 5, lowered to 3.5.
            var seconds = Mathf.Clamp(added / 14f, 2f, 3.5f);
            var NumberAdditionSettings = new NumberAdditionSettings
            {
                target = gameObject,
                from = 0f,
                to = added,
                time = seconds,
                delay = 1f,
                easeType = iTween.EaseType.easeOutCubic,
                onChange = value =>
                {
                    // value is the tweened amount between 0 and added, rounded, then offset by
                    // start.
                    var x = start + Utils.roundFloat(value);
                    setExperienceText(x);
                    _sliderAdditional.value = x;
                },
                onComplete = () =>
                {
                    if (onExperienceAnimationComplete != null)
                    {
                        onExperienceAnimationComplete();
                    }
                }
            };


            if (portrait.addedCountText != null)
            {
                // Shows the rounded amount added so far, for example x7.
                NumberAdditionSettings.onChange += value => portrait.addedCountText.text = string.Format("x{0}", Utils.roundFloat(value));
            }

            if (added > 0)
            {
                _slider.gameObject.SetActive(true);
                NumberAdditionSettings.onComplete += () =>
                {
                    // Flashes the additional bar at the end; if the count reached the level
                    // threshold, the base slider is hidden so only the additional fill shows.
                    _sliderAdditional.GetComponent<Animator>().SetBool("flash", true);
                    if (_animator.GetBool("upgradable"))
                    {
                        _slider.gameObject.SetActive(false);
                    }
                };
                NumberAdditionSettings.onChange += value =>
                {
                    // Reads the additional slider after the first handler has set it; reaching its
                    // max (normalizedValue 1) flags upgradable, except at maximum level.
                    var upgradable = !_isMaximumLevel && _sliderAdditional.normalizedValue >= 1f;
                    _animator.SetBool("upgradable", upgradable);
                };
            }
            else
            {
                _sliderAdditional.GetComponent<Animator>().SetBool("flash", false);
            }

            // Invoked once by hand at 0 so the label, additional slider, count text and upgradable
            // flag show the starting point during the 1 second delay.
            NumberAdditionSettings.onChange(0f);
            _sliderAdditional.gameObject.SetActive(true);
            _guiAnimation.instance.changeNumber(NumberAdditionSettings);
        }

        private void update(GOHeroRarity heroRarity, int current, int max)
        {
            // The sprite array is indexed by the rarity's integer value, so it needs an entry for
            // every rarity that reaches here.
            _frame.sprite = _backgrounds[(int) heroRarity];

            var rarityColors = GUIConstant.settings.rarityColors(heroRarity);
            _sliderFill.color = _sliderFillAdditional.color = rarityColors.experienceBarFillColor;
            _background.color = rarityColors.experienceBarBackColor;

            _sliderAdditional.value = 0;
            // Both sliders share one max so the additional fill lines up with the base fill; the
            // additional bar starts empty until animateExperience sets it.
            _sliderAdditional.maxValue = _slider.maxValue = _isMaximumLevel ? MaximumLevelSliderValue : max;

            setExperienceSlider(current);
            setExperienceText(current);
        }

        private void showAnimations()
        {
            var upgradable = heroTo == null && hero.isUpgradable(_heroesLibrary.instance);

            // forceState jumps straight to the starting state: locked heroes show locked,
            // upgradable ones move, all others break; the bools set below drive later transitions.
            if (hero.isLocked())
            {
                _animator.forceState("locked");
            }
            else if (upgradable)
            {
                _animator.forceState("move");
            }
            else
            {
                _animator.forceState("break");
            }

            _animator.SetBool("locked", hero.isLocked());
            _animator.SetBool("upgradable", upgradable);
            // unlocking is set only when the current hero is locked and the comparison hero is
            // not.
            _animator.SetBool("unlocking", hero.isLocked() && heroTo != null && !heroTo.isLocked());

            // A comparison of the same hero (same id) animates the gained experience; for example
            // exp 120 to 180 counts up from 120 by 60.
            if (heroTo != null && hero.id == heroTo.id)
            {
                animateExperience(hero.exp, heroTo.exp - hero.exp);
            }

            if (!_initialUpdateDone)
            {
                _initialUpdateDone = true;
                if (onAfterInitialUpdate != null)
                {
                    onAfterInitialUpdate(this);
                }
            }
        }

        private void setExperienceSlider(int current)
        {
            // At maximum level the value is pinned to 1, matching the max of 1, so the bar is full
            // whatever current is.
            _slider.value = _isMaximumLevel ? MaximumLevelSliderValue : current;
        }

        private void setExperienceText(int current)
        {
            // Example: 120/300 normally, 120/MAX at maximum level; the max is read from the
            // slider, so maxValue must be set before this runs.
            _expText.text = string.Format("{0}/{1}", current, _isMaximumLevel ? "MAX" : _slider.maxValue.ToString());
        }

        private void addPortraitTargetGraphic()
        {
            //сделать все элементы опыта, кликабельными. 

            var portraitButtonExtended = portrait.GetComponent<ButtonExtended>();

            var frame = base.gameObject.findChildRecursive<Graphic>("Frame");
            portraitButtonExtended.addTargetGraphic(frame);
            portraitButtonExtended.addTargetGraphic(_expText);
            portraitButtonExtended.addTargetGraphic(_sliderFill);
            portraitButtonExtended.addTargetGraphic(_sliderFillAdditional);
            portraitButtonExtended.addTargetGraphic(_sliderFillAdditional);
            portraitButtonExtended.addTargetGraphic(_arrow.GetComponent<Image>());

            // Inactive children are included, so lock images that are switched on later also
            // respond to portrait presses.
            var graphics = _lock.GetComponentsInChildren<Image>(true);
            foreach (var graphic in graphics)
            {
                portraitButtonExtended.addTargetGraphic(graphic);
            }
        }
    }
}
