/*
 * Renders one hero task card from a HeroTaskWrapper and switches its layout by task status. An
 * open task shows its duration timer, the required heroes sorted by rarity and then faction, and
 * the prepare button. A running task shows the assigned team and a countdown progress bar, and a
 * completed wrapper shows the claim button. Awake wires the list views and button events once, and
 * show refills every widget from the wrapper, so it can be called again whenever the task changes.
 * Button clicks reach the owner through onPrepare and onClaim.
 */
using System;
using Common;
using Data;
using Data.GameObjects;
using GameGUI.ListView;
using GameGUI.Notification;
using Platform;
using StringInject;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameGUI.Windows.HeroTask {
	public class HeroTaskItem : GUIView, IPointerClickHandler {
		/// <summary>
		/// Callbacks raised by the prepare and claim buttons with this item; the owner has to
		/// assign them before the buttons are clicked.
		/// </summary>
		public Action<HeroTaskItem> onPrepare;
		public Action<HeroTaskItem> onClaim;

		[SerializeField] private Image _border;
		
		[SerializeField] private Image _backgroundImage;
		[SerializeField] private Image _taskImage;
		[SerializeField] private TimerRound _timerRound;
		
		[SerializeField] private Image _raritySplash;
		[SerializeField] private TextMeshProUGUI _rarityText;
		
		[SerializeField] private TextMeshProUGUI _name;
		[SerializeField] private Text _description;
		
		[SerializeField] private TextMeshProUGUI _heroRequirementTitle;
		[SerializeField] private ItemsListView _heroRequirementList;
		[SerializeField] private ItemsListView _heroTeamList;
		
		[SerializeField] private RewardPanel _reward;
		[SerializeField] private GameObject _rewardAdditionalTitle;
		[SerializeField] private RewardPanel _rewardAdditional;
		
		[SerializeField] private Button _prepareButton;
		[SerializeField] private Button _claimButton;
		[SerializeField] private Slider _progressSlider;
		[SerializeField] private Text _progressText;

		[SerializeField] private RectTransform headRect;
		[SerializeField] private Image headBackImg;

		private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
		private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();

		private readonly ItemsListViewModel<HeroRequirement> _requirementModel = new ItemsListViewModel<HeroRequirement>();
		private readonly ItemsListViewModel<PlayerHero> _teamModel = new ItemsListViewModel<PlayerHero>();

		/// <summary>
		/// Refreshed every frame in Update, so callers get the claim button's current world
		/// position even while the layout moves.
		/// </summary>
		private Vector3 _claimButtonPosition;
		public Vector3 claimButtonPosition {
			get { return _claimButtonPosition; }
		}

		public HeroTaskWrapper data {
			get {
				return (HeroTaskWrapper)GetComponent<DataMarker>().data;
			}
		}
		public ItemsListViewModel<HeroRequirement> requirementModel {
			get {
				return _requirementModel;
			}
		}

		protected override void Awake() {
			base.Awake();

			// Requirement entries are ordered with compareRarityAndFaction, so lower rarities come
			// first and ties are split by faction.
			_requirementModel.sort(compareRarityAndFaction);
			_heroRequirementList.onSetData += (dataObj, go) => {
				HeroRequirement data = (HeroRequirement) dataObj;
				HeroRequirementItem item = go.GetComponent<HeroRequirementItem>();
				item.show(data);
			};

			_heroTeamList.onSetData += (dataObj, go) => {
				PlayerHero data = (PlayerHero) dataObj;
				HeroPortrait portrait = go.GetComponent<HeroPortrait>();
				// Team portraits are display-only: they are not clickable and their stats are
				// hidden.
				portrait.disableEpic = true;
				portrait.interactable = false;
				portrait.initFrom(data);
				portrait.toggleAllStats(false);
			};

			_heroRequirementList.viewModel = _requirementModel;
			_heroTeamList.viewModel = _teamModel;
			// The progress bar is tinted with the same freeze color used for the borders of
			// running tasks.
			foreach(Image img in _progressSlider.GetComponentsInChildren<Image>()) {
				img.color = GUIConstant.ColorFreeze;
			}

			_prepareButton.onClick.AddListener(() => onPrepare(this));
			_claimButton.onClick.AddListener(() => onClaim(this));
		}

		private void Update() {
			_claimButtonPosition = _claimButton.transform.position;
		}

		public void show(HeroTaskWrapper wrapper) {
			_backgroundImage.sprite = _resourceManager.instance.getBundledSprite("HeroTask", "background");
			_taskImage.sprite = _resourceManager.instance.getBundledSprite("HeroTask", wrapper.data.picture);

			_timerRound.showDuration(wrapper.data.duration);
			// The timer shows the task's full duration and appears only while the task is open;
			// running tasks use the progress bar instead.
			_timerRound.gameObject.SetActive(wrapper.data.status == HeroTaskData.Status.open);

			_raritySplash.gameObject.SetActive(wrapper.data.rarity != GOHeroRarity.common);
			if(_raritySplash.gameObject.activeSelf) {
				_raritySplash.color = GUIConstant.settings.rarityColors(wrapper.data.rarity).experienceBarFillColor;
				// Any non-common rarity other than rare is labelled "Elite".
				_rarityText.text = wrapper.data.rarity == GOHeroRarity.rare ? "Rare!" : "Elite";
			}

			localization.translate(_name, wrapper.data.l10n.title);
			localization.translate(_description, wrapper.data.l10n.description);
			localization.translate((wrapper.data.status == HeroTaskData.Status.open) ? "open" : "run", _heroRequirementTitle);

			if(headRect != null && _name != null) {
				headRect.updateTitleSize(_name);
			}

			updateHeroesList(wrapper);

			_reward.setRewards(wrapper.data.base_rewards);

			// Bonus rewards and their title are hidden when the list is null or empty; otherwise
			// each bonus item gets a success or fail mark.
			bool additionalRewardsVisible = wrapper.data.bonus_rewards != null && !wrapper.data.bonus_rewards.isListEmpty;
			_rewardAdditionalTitle.SetActive(additionalRewardsVisible);
			_rewardAdditional.gameObject.SetActive(additionalRewardsVisible);
			if (additionalRewardsVisible) {
				_rewardAdditional.setRewards(wrapper.data.bonus_rewards, item => setAdditionalRewardsStatus(wrapper, item));
			}

			_prepareButton.gameObject.SetActive(wrapper.data.status == HeroTaskData.Status.open);
			// Claim visibility follows wrapper.completed, not the status value.
			_claimButton.gameObject.SetActive(wrapper.completed);

			updateColors(wrapper.data.status, wrapper.data.rarity);

			updateProgress(wrapper.data);

			gameObject.notifyAboutMe(wrapper.id, "NotificationNewContainer", NotificationType.HeroTaskNew);
			_claimButton.gameObject.notifyAboutMe(wrapper.id, NotificationType.HeroTaskClaim);
			show();
		}

		public void animateReward(bool success) {
			string trigger = success ? "AnimateSuccess" : "AnimateFail";
			foreach (RewardItem item in _rewardAdditional.GetComponentsInChildren<RewardItem>()) {
				item.GetComponent<Animator>().SetTrigger(trigger);
			}
		}

		public void OnPointerClick(PointerEventData eventData) {
			// A click anywhere on the card is forwarded to both buttons; Unity buttons ignore
			// presses while inactive or not interactable, so only the visible one acts.
			_prepareButton.OnPointerClick(eventData);
			_claimButton.OnPointerClick(eventData);
		}

		private void updateHeroesList(HeroTaskWrapper wrapper) {
			_heroRequirementList.gameObject.SetActive(wrapper.data.status == HeroTaskData.Status.open);
			_heroTeamList.gameObject.SetActive(wrapper.data.status != HeroTaskData.Status.open);

			if(wrapper.data.status == HeroTaskData.Status.open) {
				// Open tasks list the requirements in data.team; other statuses list the heroes in
				// runTeam.
				_requirementModel.replace(wrapper.data.team);
				_requirementModel.refresh();
			} else {
				_teamModel.replace(wrapper.runTeam);
				_teamModel.refresh();
			}
        }

		private void updateColors(HeroTaskData.Status status, GOHeroRarity rarity) {
			Color borderColor;
			switch(status) {
				case HeroTaskData.Status.run:
					borderColor = GUIConstant.ColorFreeze;
					break;
				case HeroTaskData.Status.complete:
					borderColor = GUIConstant.ColorAction;
					break;
				default:
					// Open and other statuses keep a white border unless the task is legendary,
					// which uses the legendary bar color.
					borderColor = rarity == GOHeroRarity.legendary
						? GUIConstant.settings.rarityColors(rarity).experienceBarFillColor
						: Color.white;
					break;
			}

            _border.color = borderColor;
			if(headBackImg != null) {
				headBackImg.updateTitleColor(borderColor);
			}
		}

		private void updateProgress(HeroTaskData data) {
			bool active = data.status == HeroTaskData.Status.run;
			if(active) {
				long utcTimeEnds = data.ending_at;
				int duration = data.duration;
                GUITimerSettings timerSettings = GUITimerSettings.fromStop(
                    _progressText,
                    utcTimeEnds
                );
                timerSettings.apply(value => {
                    // value is the remaining time to ending_at, so the bar fills toward 1: with
                    // duration 3600 and 900 seconds left it is 1 - 900/3600 = 0.75.
                    _progressSlider.value = 1f - (float)value.TotalSeconds / duration;
                    return localization.translate(_progressText).format(value.formatTimeLong()).text;
                });
				this._guiTimer.instance.createUpdateTimer(timerSettings);
			} else {
				// Outside the running state, any timer bound to _progressText is removed so it
				// stops rewriting the text.
				_guiTimer.instance.tryRemoveTimer(_progressText);
			}

			_progressSlider.gameObject.SetActive(active);
		}

		private static void setAdditionalRewardsStatus(HeroTaskWrapper wrapper, RewardItem item) {
			var statusImg = item.gameObject.findChildRecursive<Image>("Status");
			// Marks appear only for completed tasks: a success check when bonus rewards were
			// received, otherwise a fail check with the reward image and text dimmed to
			// ColorPaltry.
			statusImg.gameObject.SetActive(wrapper.completed);
			if(!wrapper.completed) {
				return;
			}

			string statusImgPath = wrapper.bonusRewardsReceived ? "GUI/Sprites/check_icon_success" : "GUI/Sprites/check_icon_fail";
			var sprite = Resources.Load<Sprite>(statusImgPath);
			var color = wrapper.bonusRewardsReceived ? Color.white : GUIConstant.ColorPaltry;

			statusImg.sprite = sprite;
			statusImg.color = wrapper.bonusRewardsReceived ? GUIConstant.ColorAction : GUIConstant.ColorWarning;

			item.image.color = item.textColor = color;
		}

		private static int compareRarityAndFaction(HeroRequirement data1, HeroRequirement data2) {
			// Rarity decides first; faction only breaks ties.
			int compare = data1.hero_rarity.CompareTo(data2.hero_rarity);
			if(compare != 0) {
				return compare;
			}

			return data1.hero_faction.CompareTo(data2.hero_faction);
		}
	}
}
