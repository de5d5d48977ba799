/*
 * Defines the boss panel that a presenter drives through IBossView, along with the MonoBehaviour
 * that implements it. Setters write directly into serialized child widgets. Many of these widgets
 * are optional and are null-checked before use. Awake captures authored text templates and
 * connects every button to a C# event, so listeners receive plain callbacks. Progress drawing is
 * deferred by one frame through a coroutine on the home thread helper. Locking goes through a
 * LockableContainer that is created on the first lockMe call and reused afterwards.
 */
using System;
using System.Collections.Generic;
using Data;
using Data.GameObjects;
using Data.GameObjects.Clan;
using GameGUI.ListView;
using GameGUI.Other;
using GameGUI.Widgets;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows {
    public interface IBossView : ILockableView {
		MonoBehaviour monoBehaviour { get; }

		event Action onAttack;
		event Action onActivate;
		event Action onClaim;
		event Action onStat;

		void setRewards(bool clanRewardVisible, bool clanShareRewardVisible, bool isFailDescription, int clanReward, int playerReward);
		void setEnemies(GOHero[] enemies);
		void updateButtons(bool fightButton, bool activateButton, bool claimButton, bool continueButton);
		void setProgress(int current, int max, int player);
		void setPlayerProgress(int value, bool withTemplate, int attackCount);
		void progressVisible(bool isGeneralProgressVisible, bool isPlayerProgressVisible);
		void setTimer(long cooldownStop);
		void setWaitForActivateVisible(bool isVisible);
		void setRaidDuration(int duration);
		void setBoss(string bossName, string regionName, bool isSubstring);
		void setProgressColor(Color color, Color colorAdditional);
		void setBackColor(Color color);
		void setCooldownTimer(long cooldownRemainTime, long cooldownDuration);
	}

    public class BossView : MonoBehaviour, IBossView {

		/// <summary>
		/// The injected services are read through their instance property at the point of use, not
		/// in the constructor.
		/// </summary>
		private LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
		private LazyInjection<Platform.IResourceManager> _resourceManager = new LazyInjection<Platform.IResourceManager>();
		private LazyInjection<IHomeThreadHelper> _homeThreadHelper = new LazyInjection<IHomeThreadHelper>();

		private GUILocalized __localized;
		/// <summary>
		/// GetComponent runs only while the cache is null, so a found component is looked up once.
		/// A missing component is looked up again on each access.
		/// </summary>
		private GUILocalized _localized {
			get {
				if(__localized == null) __localized = GetComponent<GUILocalized>();
				return __localized;
			}
		}

		/// <summary>
		/// Localization key for the points unit, appended after the number in both the total and
		/// the player progress texts.
		/// </summary>
		private const string BossPointsLoc = "dialog/event/count/points";
		[SerializeField] private TMPro.TextMeshProUGUI _battleName;
		[SerializeField] private Text _regionName;
		[SerializeField] private GameObject _clanRewardText;
		[SerializeField] private RewardPanel _clanReward;
		[SerializeField] private GameObject _clanShareRewardText;
		[SerializeField] private RewardPanel _clanShareReward;
		[SerializeField] private GameObject _failDescription1;
		[SerializeField] private GameObject _failDescription2;

		[SerializeField] private ItemsListView _enemiesList;

		[SerializeField] private Button _fightButton;
		[SerializeField] private Button _activateButton;
		[SerializeField] private Button _claimButton;
		[SerializeField] private Button _continueButton;
		[SerializeField] private Button _statButton;
		
		[SerializeField] private Transform _progressContainer;
		[SerializeField] private Text _progressText;
		[SerializeField] private Text _playerProgressText;
		[SerializeField] private Text _playerAttackCount;
		[SerializeField] private Slider _progress;
		[SerializeField] private Image _progressAdditional;

		[SerializeField] private Text _timerText;
		[SerializeField] private Text _waitForActivate;
		[SerializeField] private Text _activateText;

		[SerializeField] private Image _bossImage;
		[SerializeField] private Image _backImage;
		[SerializeField] private Image _frameImage;

		[SerializeField] private TimerRound _cooldownTimer;

		[SerializeField] private GameObject _lockedImage;

		[SerializeField] private RectTransform _titleBackRect;
		[SerializeField] private Image _titleBack;

		public MonoBehaviour monoBehaviour {
			get { return this; }
		}

		/// <summary>
		/// Stays null until lockMe runs for the first time. Later locks reuse the same container.
		/// </summary>
		public LockableContainer locker { get; private set; }

		public event Action onAttack;
		public event Action onActivate;
		public event Action onClaim;
		public event Action onStat;

		private GameGUI.Widgets.HeroPortraitInfoMenu _heroInfoMenu;

		/// <summary>
		/// Holds the player progress text as authored, read in Awake before any setter overwrites
		/// it. setPlayerProgress uses it as a format string when withTemplate is true.
		/// </summary>
		private string _playerProgressTemplate;
		private string _progressTemplate;
		private string _activateTextTemplate;

		/// <summary>
		/// The reward panels are updated only when both exist. Each panel is cleared first, so a
		/// reward that is now hidden keeps no stale items. Share reward items get the action color
		/// for their extra text. The two fail descriptions are toggled independently of the reward
		/// panels.
		/// </summary>
		public void setRewards(bool clanRewardVisible, bool clanShareRewardVisible, bool isFailDescription, int clanReward, int playerReward) {
			if(_clanReward != null && _clanShareReward != null) {
				_clanReward.clear();
				_clanShareReward.clear();
				if(clanRewardVisible) _clanReward.setRewards(new Game.Auxiliary.RecompenseHelper() { clan_points = clanReward });
				if(clanShareRewardVisible) _clanShareReward.setRewards(new Game.Auxiliary.RecompenseHelper() { clan_points = playerReward }, item => item.additionalTextColor = GUIConstant.ColorAction);
				_clanRewardText.SetActive(clanRewardVisible);
				_clanShareRewardText.SetActive(clanShareRewardVisible);
			}
			if(_failDescription1 != null) _failDescription1.SetActive(isFailDescription);
			if(_failDescription2 != null) _failDescription2.SetActive(isFailDescription);
		}

		/// <summary>
		/// A null or empty array hides the list, so the previous enemies are not left on screen.
		/// Without a list this method does nothing.
		/// </summary>
		public void setEnemies(GOHero[] enemies) {
			if(_enemiesList == null) return;
			if(enemies == null || enemies.Length == 0) {
				_enemiesList.gameObject.SetActive(false);
				return;
			}
			_enemiesList.viewModel = new ItemsListViewModel<GOHero>(enemies);
			_enemiesList.gameObject.SetActive(true);
		}

		/// <summary>
		/// Virtual so that subclasses can tie extra buttons to these flags after the base toggles
		/// run.
		/// </summary>
		public virtual void updateButtons(bool fightButton, bool activateButton, bool claimButton, bool continueButton) {
			_fightButton.gameObject.SetActive(fightButton);
			_activateButton.gameObject.SetActive(activateButton);
			_claimButton.gameObject.SetActive(claimButton);
			_continueButton.gameObject.SetActive(continueButton);
		}

		/// <summary>
		/// The actual drawing waits one frame, so the slider's RectTransform width is read after
		/// that frame has passed.
		/// </summary>
		public void setProgress(int current, int max, int player) {
			_homeThreadHelper.instance.executeCoroutine(waitAndSetProgress(current, max, player));
		}

		System.Collections.IEnumerator waitAndSetProgress(int current, int max, int player) {
			yield return null;
			_progress.maxValue = max;
			// The slider shows only the other members' share. For example, current 120, max 100
			// and player 30 gives a slider value of 100 - 30 = 70. The overlay then covers width *
			// 30 / 100 of the bar.
			_progress.value = Mathf.Min(current, max) - player;
			var size = _progressAdditional.rectTransform.sizeDelta;
			var rectTransform = _progress.GetComponent<RectTransform>();
			size.x = rectTransform.rect.width * player / max;
			_progressAdditional.rectTransform.sizeDelta = size;
			// The label uses the uncapped current value, so it can read higher than max even
			// though the bar stops at full.
			_progressText.text = string.Format(_localized.localized("dialog/event/count"), current, string.Format("{0} {1}", max, _localized.localized(BossPointsLoc)));
		}

		public void setPlayerProgress(int value, bool withTemplate, int attackCount) {
			// The value and the points unit are combined into one string first. That string fills
			// the only placeholder of either the authored template or the localized key.
			_playerProgressText.text = string.Format(withTemplate ? _playerProgressTemplate : _localized.localized("dialog/boss/statistic/progress_points"), string.Format("{0} {1}", value, _localized.localized(BossPointsLoc)));
		}

		public void progressVisible(bool isGeneralProgressVisible, bool isPlayerProgressVisible) {
			_progressContainer.gameObject.SetActive(isGeneralProgressVisible);
			_progress.gameObject.SetActive(isGeneralProgressVisible);
			_playerProgressText.gameObject.SetActive(isPlayerProgressVisible);
		}

		/// <summary>
		/// A positive value starts an updating GUI timer on the text, formatted with the long time
		/// format. Zero or a negative value removes any timer bound to the text and hides it.
		/// </summary>
		public void setTimer(long cooldownStop) {
			if(cooldownStop > 0) {
				_timerText.gameObject.SetActive(true);
				_guiTimer.instance.createUpdateTimer(GUITimerSettings.fromDuration(_timerText, cooldownStop).apply(Common.TimeFormatter.formatTimeLong));
			} else {
				_guiTimer.instance.tryRemoveTimer(_timerText);
				_timerText.gameObject.SetActive(false);
			}
		}

		public void setWaitForActivateVisible(bool isVisible) {
			_waitForActivate.gameObject.SetActive(isVisible);
		}

		public void setRaidDuration(int duration) {
			// The duration is formatted verbosely and upper-cased, then placed into the localized
			// activate label.
			_activateText.text = string.Format(_localized.localized("dialog/event/button/activate"), Common.TimeFormatter.formatTimeVerbose(duration, true).ToUpper());
		}

		/// <summary>
		/// The boss name selects both the sprite in the Bosses bundle and the title key. The region
		/// name builds the region key. The image and region text are skipped when they are not
		/// assigned.
		/// </summary>
		public void setBoss(string bossName, string regionName, bool isSubstring) {
			if(_bossImage != null) _bossImage.sprite = GUIUtils.getBundledSprite(_resourceManager.instance, "Bosses", bossName);
			var bossTitle = _localized.localized(string.Format("dialog/boss/title/{0}", bossName));
			_battleName.text = bossTitle;
			// Resizes the title background to fit the newly set title text.
			if(_titleBackRect != null && _battleName != null) GUIUtils.updateTitleSize(_titleBackRect, _battleName);
			if(_regionName != null) _regionName.text = _localized.localized(string.Format("dialog/region_info/sc_{0}/name", regionName));
		}

		public void setProgressColor(Color color, Color colorAdditional) {
			var progressImage = _progress.GetComponent<Image>();
			if(progressImage != null) {
				progressImage.color = color;
			}
			var progressFillImage = _progress.fillRect.GetComponent<Image>();
			if(progressFillImage != null) {
				progressFillImage.color = color;
			}
			if(_progressAdditional != null) {
				_progressAdditional.color = colorAdditional;
			}
		}

		public void setBackColor(Color color) {
			if (_frameImage != null) _frameImage.color = color;
			if(_titleBack != null) GUIUtils.updateTitleColor(_titleBack, color);
		}

		/// <summary>
		/// A zero duration hides the timer. Otherwise the timer is moved to the last sibling, which
		/// makes Unity draw it above the other children of its parent.
		/// </summary>
		public void setCooldownTimer(long cooldownRemainTime, long cooldownDuration) {
			if(cooldownDuration == 0) {
				_cooldownTimer.hide();
			} else {
				_cooldownTimer.transform.SetAsLastSibling();
				_cooldownTimer.showRemaining(cooldownRemainTime, cooldownDuration);
			}
		}

		/// <summary>
		/// Temporary locks give the container the locked image, if there is one, and hide the boss
		/// and back images. Other reasons pass null for both. The timer text is dimmed in every
		/// case. The fight button's parent is handed over as the area to lock.
		/// </summary>
		public void lockMe(string lockedText, LockReason reason) {
			locker = locker ?? new LockableContainer();
			locker.init(reason == LockReason.Temporary && _lockedImage != null ? new[] { _lockedImage } : null);
			var hiddenImages = new List<Image>();
			if(_bossImage != null) hiddenImages.Add(_bossImage);
			if(_backImage != null) hiddenImages.Add(_backImage);
			if(_timerText != null) _timerText.color = GUIConstant.ColorPaltry;
			locker.lockMe(this, _fightButton.transform.parent, _localized.localized(lockedText), reason == LockReason.Temporary ? hiddenImages.ToArray() : null, reason);
			if(reason == LockReason.Temporary) {
				// For temporary locks, clicking the locked panel shows the cooldown tooltip, but
				// only while the cooldown timer is active.
				locker.onButtonClicked(() => {
					if(_cooldownTimer.gameObject.activeSelf) _cooldownTimer.showTooltip();
				});
			}
		}

		public void unlockMe() {
			locker.unlockNotNull();
		}

		/// <summary>
		/// Virtual so that subclasses can add their own wiring; they must call this first. The
		/// templates are captured here, before any setter replaces the texts.
		/// </summary>
		protected virtual void Awake() {
			_playerProgressTemplate = _playerProgressText.text;
			_progressTemplate = _progressText.text;
			_activateTextTemplate = _activateText.text;

			if(_enemiesList != null) {
				// Each enemy row sets up its portrait. One info menu is loaded from the first
				// portrait, then shared and appended to every portrait after it.
				_enemiesList.onSetData += (data, go) => {
					var heroPortrait = go.GetComponent<HeroPortrait>();
					heroPortrait.initFromCast(data, HeroPortrait.HeroPortraitSize.Normal);
					_heroInfoMenu = _heroInfoMenu ?? HeroPortraitInfoMenu.load(heroPortrait);
					HeroPortraitInfoMenu.append(heroPortrait, _heroInfoMenu);
				};
			}

			_fightButton.onClick.AddListener(() => {
				if(onAttack != null) onAttack();
			});

			_activateButton.onClick.AddListener(() => {
				if(onActivate != null) onActivate();
			});

			_claimButton.onClick.AddListener(() => {
				if(onClaim != null) onClaim();
			});

			// The continue button raises onClaim too, so claim and continue reach the same
			// listeners.
			_continueButton.onClick.AddListener(() => {
				if(onClaim != null) onClaim();
			});

			if(_statButton != null) _statButton.onClick.AddListener(() => {
				if(onStat != null) onStat();
			});

			// Hidden at start until setWaitForActivateVisible turns it on.
			_waitForActivate.gameObject.SetActive(false);

			// Gives the cooldown timer its cooldown-colored background once, before any call to
			// show or hide it.
			_cooldownTimer.showBack(GUIConstant.ColorCooldown);
		}
	}
}
