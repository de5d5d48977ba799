/*
 * Drives the top HUD: player avatar and name, level number and experience slider, currency and
 * offers layouts, a back button and a free-reward booster icon. Start wires the button handlers
 * and subscribes to screen, cutscene, experience, quest and profile events, then draws the profile
 * and booster state. OnDestroy removes those subscriptions only if Start ran. The slider holds raw
 * experience, with its min and max set to the current level's bounds, so it shows progress within
 * the level. Gains are animated through IGUIAnimation, which calls setPlayerExp on each step.
 */
using System.Linq;
using Data;
using Data.GameObjects;
using Game;
using Game.Quest;
using static Game.SceneObjects;
using GameGUI.Animations;
using GameGUI.Notification;
using GameGUI.Sorting;
using GameGUI.Windows;
using GameGUI.Windows.Profile;
using Platform;
using Server;
using Server.Auxiliary;
using UnityEngine;
using UnityEngine.UI;
using Core;
using UnityEngine.Assertions;
using IEventDispatcher = Core.IEventDispatcher;

namespace GameGUI
{
	public class StatsPanel : GUIView, IPrioritizedSorting
	{
		/// <summary>
		/// Gives this panel the highest priority in prioritized sorting.
		/// </summary>
		public SortingPriority sorting { get { return SortingPriority.Highest; }}
		[SerializeField]
		private GameObject _profile;
		[SerializeField]
		private Button _profileButton;
		[SerializeField] 
		private Button _experienceButton;
		[SerializeField]
		private Image _avatar;
		[SerializeField]
		private Text _nickName;
		/// <summary>
		/// Its value is total experience, not a 0..1 fraction, and the experience tooltip reads it
		/// back.
		/// </summary>
		[SerializeField]
		private Slider playerExpFill;
		[SerializeField]
		private Currency _currencyLayout;
		[SerializeField]
		private Transform _offersLayout;
		[SerializeField]
		private Text _levelText;
		[SerializeField]
		private Button backButton;
		
        private readonly LazyInjection<IQuestsModel> _questsModel = new LazyInjection<IQuestsModel>();
        private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
        private readonly LazyInjection<IProfileModel> _profileModel = new LazyInjection<IProfileModel>();
        private readonly LazyInjection<IGUIAnimation> _guiAnimation = new LazyInjection<IGUIAnimation>();
        private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();
        private readonly LazyInjection<IRecompenseAccruer> _recompenseAccruer = new LazyInjection<IRecompenseAccruer>();

        private FreeBoosterIcon _freeBoosterIcon;

        public bool profileVisible
        {
            get { return _profile.activeSelf; }
            set { _profile.SetActive(value); }
        }

        /// <summary>
        /// Shows or hides the back button.
        /// </summary>
        public bool globalmapVisible
        {
            get { return backButton.gameObject.activeSelf; }
            set { backButton.gameObject.SetActive(value); }
        }


        public bool currencyVisible
        {
            get { return _currencyLayout.gameObject.activeSelf; }
            set { _currencyLayout.gameObject.SetActive(value); }
        }

        /// <summary>
        /// Write-only switch for the offers layout, where the free booster icon is placed.
        /// </summary>
        public bool offersVisible
        {
            set { _offersLayout.gameObject.SetActive(value); }
        }

        public Transform currency
        {
            get { return _currencyLayout.transform; }
        }

        public  Transform offers
        {
            get { return _offersLayout; }
        }

        /// <summary>
        /// Set in Start so OnDestroy removes only the subscriptions that Start actually made; a
        /// panel destroyed before Start skips the removal.
        /// </summary>
        private bool _started;

        protected override void Start()
        {
            base.Start();
            _started = true;
			
            NotificationUtils.notifyMeAbout(backButton.gameObject, NotificationType.RegionNew, NotificationType.Weekly);
            
            backButton.onClick.AddListener(onBackButton);
            guiManager.instance.onAfterScreenOpened += checkTopFlagAndAvatarButton;
			
            // Once player state is initialized, experience still pending in the accruer is
            // subtracted, so the slider starts below the stored total.
            if (_playerState.instance.inited)
            {
                setPlayerExp(_playerState.instance.state.exp - _recompenseAccruer.instance.totalPending.exp);
            }
            else
            {
                setPlayerExp(_playerState.instance.state.exp);
            }

            // The panel hides when a sequence starts and rechecks its flag when the sequence ends.
            _eventDispatcher.instance.addEventListener("sequence_start", cutsceneStarted);
            _eventDispatcher.instance.addEventListener("sequence_end", cutsceneEnded);

            _recompenseAccruer.instance.onExperienceChanged += onPlayerExpUpdated;
            _questsModel.instance.onQuestsChanged += updateFreeBooster;
            _profileModel.instance.onProfileUpdated += updateProfile;

            // Resolves the current player's id from the IoC container on each click and opens that
            // profile.
            _profileButton.onClick.AddListener(() => {
                long id = TheGame.ioc.getClass<IPlayerState>(false).playerId;
                IoCUtility.instantiateWithDependencies<Windows.Profile.ProfilePresenter>(TheGame.ioc, id);
            });

            // Converts the slider's total into progress within the level. Example: 1500 experience
            // in a level spanning 1000..2000 passes 500 out of 1000 to the tooltip, along with the
            // level.
            _experienceButton.onClick.AddListener(() => {
                long exp = (long)playerExpFill.value;
                int level;
                long minExp, maxExp;
                GOUtils.calculatePlayerLevel(exp, out level, out minExp, out maxExp);
                maxExp -= minExp;
                exp = exp - minExp;
                Tooltip.Settings settings = new Tooltip.Settings(_profileButton.gameObject, "profile_experience", null, level, exp, maxExp);
                var panelTooltip = guiLoader.instance.loadPanel<Tooltip>(_profileButton.transform);
                panelTooltip.show(settings);
            });
            
            // Draws the current profile and booster state once, without waiting for an event.
            updateProfile();
            updateFreeBooster();
        }

        /// <summary>
        /// Runs CutNickName on the name text on every OnRenderObject call, including after
        /// updateProfile replaces the text.
        /// </summary>
        private void OnRenderObject()
        {
            Common.Utils.CutNickName(_nickName);
        }

        protected override void OnDestroy()
        {
            // Start never ran, so there is nothing to unsubscribe.
            if (!_started) return;
            
            guiManager.instance.onAfterScreenOpened -= checkTopFlagAndAvatarButton;
            _eventDispatcher.instance.removeEventListener("sequence_start", cutsceneStarted);
            _eventDispatcher.instance.removeEventListener("sequence_end", cutsceneEnded);

            _recompenseAccruer.instance.onExperienceChanged -= onPlayerExpUpdated;
            _questsModel.instance.onQuestsChanged -= updateFreeBooster;
            _profileModel.instance.onProfileUpdated -= updateProfile;
            base.OnDestroy();
        }

        /// <summary>
        /// On GlobalMapScreen this opens the settings window. With more than one screen stacked it
        /// goes back one screen; otherwise it opens GlobalMapScreen.
        /// </summary>
        private void onBackButton()
        {
            if (guiManager.instance.currentScreen.name == "GlobalMapScreen")
            {
                IoCUtility.instantiateWithDependencies<SettingsWindowPresenter>(TheGame.ioc);
            }
            else if (guiManager.instance.screenStackSize > 1)
            {
                guiManager.instance.openPreviousScreen();
            }
            else
            {
                guiManager.instance.openScreen("GlobalMapScreen", string.Empty, false);
            }
		}

        private void onPlayerExpUpdated(long before, long after)
        {
            // A slider that isn't active in the hierarchy jumps straight to the new value without
            // animating.
            if (!playerExpFill.gameObject.activeInHierarchy)
            {
                setPlayerExp(after);
            }
            else
            {
                int level;
                long minExp, maxExp;
                GOUtils.calculatePlayerLevel(after, out level, out minExp, out maxExp);
                // Level bounds are computed for the after value. Duration is based on the gain as
                // a share of that level's span, e.g. from 1200 to 1500 in a 1000..2000 level gives
                // 0.3.
                NumberAdditionSettings settings = new NumberAdditionSettings
                {
                    target = playerExpFill.gameObject,
                    from = before,
                    to = after,
                    time = GUIConstant.animationDuration(((float) (before - after))/(minExp - maxExp)),
                    onChange = setPlayerExp
                };
                
                _guiAnimation.instance.changeNumber(settings);

                playerExpFill.GetComponent<Animator>().SetTrigger("ExperienceChanged");
            }
        }

        /// <summary>
        /// Called directly and as the animation's onChange. It recomputes the level on every call,
        /// so the level text and slider bounds switch when the value crosses a level boundary; 1500
        /// in a 1000..2000 level fills half.
        /// </summary>
        private void setPlayerExp(float current)
        {
            int level;
            long minExp, maxExp;
            GOUtils.calculatePlayerLevel((long) current, out level, out minExp, out maxExp);

            _levelText.text = level.ToString();
            playerExpFill.minValue = minExp;
            playerExpFill.maxValue = maxExp;
            playerExpFill.value = current;
        }

        private void updateProfile()
        {
            ProfileBase profile = _playerState.instance.profile;
            string iconName = _profileModel.instance.avatarIdToImageId(profile.avatar);
            // The avatar sprite is reloaded only when missing or named differently from the icon
            // id the profile maps to.
            if (_avatar.sprite == null || _avatar.sprite.name != iconName)
            {
                _avatar.sprite = GUIConstant.getAvatar(iconName);
            }
            _nickName.text = profile.name;
        }


        /// <summary>
        /// Runs after every screen opens and when a cutscene ends. It shows the panel only if the
        /// top_panel global flag is set, enables the profile button only when the current screen
        /// allows it, and sets canCooldown on the booster icon if it exists.
        /// </summary>
        private void checkTopFlagAndAvatarButton()
        {
            bool active = GOPlayerExtension.getGlobalFlag(_playerState.instance.state, GlobalFlags.top_panel);
            gameObject.SetActive(active);
            var currentScreen = guiManager.instance.currentScreen;
            _profileButton.interactable = currentScreen != null && currentScreen.isProfileButtonAvalible;
            if (_freeBoosterIcon != null)
            {
                _freeBoosterIcon.canCooldown = true;
            }
        }

        private void cutsceneStarted(object cutsceneName)
        {
            gameObject.SetActive(false);
        }

        private void cutsceneEnded(object cutsceneName)
        {
            checkTopFlagAndAvatarButton();
        }

        /// <summary>
        /// Three cases for "quest_free_reward": a current quest shows the ready icon, and a
        /// cooldown entry shows the cooldown with its duration and cooldown_at. Otherwise an
        /// existing icon is hidden. The icon is only created in the first two cases.
        /// </summary>
        private void updateFreeBooster()
        {
            GOPlayerQuest quest;
            if (_playerState.instance.state.quests.current.TryGetValue("quest_free_reward", out quest))
            {
                var freeBs = loadFreeBoosterIconNotExists();
                freeBs.showReady();
            }
            else
            {
                GOPlayerCooldownQuest cooldown;
                if (_playerState.instance.state.quests.on_cooldown.TryGetValue("quest_free_reward", out cooldown))
                {
                    var freeBs = loadFreeBoosterIconNotExists();
                    freeBs.showCooldown(cooldown.cooldown_duration, cooldown.cooldown_at);
                }
                else
                {
                    if (_freeBoosterIcon != null)
                    {
                        _freeBoosterIcon.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the icon on first use in the offers layout of
        /// Game.SceneObjects.StatsPanel.instance, as the last sibling. Handlers are attached only
        /// at creation, so later calls reuse the icon without adding handlers again.
        /// </summary>
        private FreeBoosterIcon loadFreeBoosterIconNotExists()
        {
            if (_freeBoosterIcon == null)
            {
                _freeBoosterIcon = guiLoader.instance.loadWidget<FreeBoosterIcon>(Game.SceneObjects.StatsPanel.instance.offers, false);
                _freeBoosterIcon.transform.SetAsLastSibling();
                _freeBoosterIcon.onCooldownClick += delegate
                {
                    Tooltip.Settings settings = new Tooltip.Settings(_freeBoosterIcon.gameObject,
                        "free_currency_booster_timer");
                    // The tooltip shows the icon's remaining cooldown time.
                    settings.duration = _freeBoosterIcon.timeLeft;
                    Tooltip tooltip = TheGame.ioc.getClass<IGUILoader>(false).loadPanel<Tooltip>(_freeBoosterIcon.transform);
                    tooltip.show(settings);
                };
                _freeBoosterIcon.onClaimClick += delegate
                {
                    _questsModel.instance.onClaim("quest_free_reward", null, null);
                };
            }

            return _freeBoosterIcon;
        }
	}
}
