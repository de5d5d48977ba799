/*
 * Unity dialog that renders the end-of-battle screen for its presenter: hero portraits, one
 * progress panel, rewards, and the buttons that match the battle-end mode. Awake binds each hero
 * list item to a before/after pair and turns button clicks into the window's events. The
 * presenter's setters fill the content after show, and two of them set animator flags that report
 * whether progress or rewards have nothing to show.
 */
using System;
using System.Collections.Generic;

using Data;
using Data.GameObjects;

using Game;
using Game.Auxiliary;
using Game.Quest;

using GameGUI.Animations;
using GameGUI.ListView;
using GameGUI.Widgets;

using UnityEngine.EventSystems;

namespace GameGUI.Windows
{
	using Common;
	using UnityEngine;
	using UnityEngine.UI;

	public class BattleEndWindow : GUIDialog, IBattleEndWindow
	{
		#region Animation
		private const string ClaimText = "Claim";
		private const string NextText = "Next";
		/// <summary>
		/// Animator parameter set when there is no progress panel to show.
		/// </summary>
		private const string ProgressValuesAppeared = "ProgressAppeared";
		#endregion

		public event Action onNextBattle;
		public event Action onRepeat;
		public event Action onClaimButton;

		#region UI fields
		[SerializeField]
		private Text titleText;

		[SerializeField]
		private ItemsListView heroesList;

		[SerializeField]
		private Text continueButtonText;

		[SerializeField]
		private AnimatorController _animatorController;

		[SerializeField]
		private GameObject progressContainer;
		[SerializeField]
		private Transform progressTitle;

		[Header("Tournaments Progress")]
		[SerializeField]
		private GameObject tournamentsObject;
		[SerializeField]
		private Text ratingText;
		[SerializeField]
		private Text placeText;
		[SerializeField]
		private Image arrowUp;	// place down
		[SerializeField]
		private Image arrowDown; // place up

		[Header("Rewards")]
		[SerializeField]
		private GameObject _rewards;
		[SerializeField]
		private RewardPanel _rewardPanel;

		[Header("Buttons")]
		[SerializeField]
		private Button _claimButton;
		[SerializeField]
		private Button nextBattleButton;
		[SerializeField]
		private Button retryButton;
		#endregion

		/// <summary>
		/// Assigned through the ref arguments of the panels' load calls and passed back in on each
		/// later call.
		/// </summary>
		private ProgressPanelSimple _progressSimple;
		private ProgressPanelEncounter _progressEncouter;

		public override UIMode uiMode { get { return UIMode.Immortal | UIMode.Modal; } }

		protected override void Awake()
		{
			base.Awake();

			// Each item's data is a PlayerHeroChange; the portrait starts from the pre-battle hero
			// with heroTo set to the post-battle hero, is not clickable, and gets a stamina
			// overlay duplicated from its prefab.
			heroesList.onSetData += (data, go) => {
				var heroChange = data as PlayerHeroChange;

				var heroPortrait = go.GetComponent<HeroPortrait>();

				GUIUtils.dupe<HeroPortraitStamina>(HeroPortraitStamina.prefab()).init(heroPortrait, false);

				heroPortrait.heroTo = heroChange.heroAfter;
				heroPortrait.interactable = false;

				heroPortrait.initFromCast(heroChange.heroBefore, HeroPortrait.HeroPortraitSize.Normal);
				heroPortrait.animateAppear();
			};

			// Claiming swaps the claim button for the close button before raising onClaimButton,
			// so in Claim mode the window gains a close button only after the claim.
			_claimButton.onClick.AddListener(() => {
				_closeButton.gameObject.SetActive (true);
				_claimButton.gameObject.SetActive (false);
				if (onClaimButton != null)
					onClaimButton ();
			});

			nextBattleButton.onClick.AddListener(() => {if (onNextBattle != null) onNextBattle();});
			retryButton.onClick.AddListener(() => {if (onRepeat != null) onRepeat();});
		}

		public void onError(string error)
		{
			Debug.LogError(error);
		}

		/// <summary>
		/// The value is a localization key, translated into the title text rather than shown as is.
		/// </summary>
		public string title { set { GetComponent<GUILocalized>().translate (value, titleText); } }

		public Vector3 claimButtonPosition { get {return _claimButton.transform.position; }}

		public void setPlayerHeroes(List<PlayerHeroChange> heroes)
		{
			heroesList.viewModel = new ItemsListViewModel<PlayerHeroChange>(heroes);
		}

		public void setEncounterProgress(int previousLevel, int currentLevel, int maxLevel)
		{
			// Encounter progress uses its own panel type, while building and boss progress share
			// the simple panel.
			ProgressPanelEncounter.load(progressTitle, ref _progressEncouter);
			_progressEncouter.show(maxLevel, previousLevel, currentLevel);
		}

		public void setBuildingProgress(int overallTime, int oldTime, int additionalTime)
		{
			ProgressPanelSimple.load(progressTitle, ref _progressSimple);
			_progressSimple.setBuildingProgressReceived(overallTime, oldTime, additionalTime);
		}

		public void setBossProgress(int initialValue, int currentValue, int maxValue)
		{
			ProgressPanelSimple.load(progressTitle, ref _progressSimple);
			_progressSimple.setBossProgress (initialValue, currentValue, maxValue);
		}

		public void setTournamentProgress(int oldPlace, int newPlace, int raitingDiff)
		{
			tournamentsObject.SetActive (true);

			placeText.text = PositionFormatter.FormatPosition (newPlace);
			// Up shows for a first placement (old place 0) or a numerically lower place, down only
			// for a higher place with a known old place; e.g. 5 to 3 or 0 to 7 shows up, 3 to 5
			// shows down, and an unchanged place shows neither.
			arrowUp.gameObject.SetActive (oldPlace == 0 || newPlace < oldPlace);
			arrowDown.gameObject.SetActive (oldPlace != 0 && newPlace > oldPlace);
		}

		public void setNoProgress()
		{
			// The progress-appeared flag is set directly here, since no progress panel will be
			// shown.
			progressContainer.SetActive(false);
			_animatorController.setParameter (AnimatorParameter.booling (ProgressValuesAppeared, true));
		}

		public void setRewards(RecompenseHelper rewards, RecompenseHelper rewardsAdditional)
		{
			var recompenseInfo = RecompenseHelperInfo.getInfo (rewards);
			// Emptiness is judged on the main rewards only; the additional set still goes to the
			// panel.
			bool rewardsEmpty = recompenseInfo.isEmpty;

			_rewards.gameObject.SetActive(!rewardsEmpty);
			_rewardPanel.setRewards(rewards, rewardsAdditional);

			// The flag receives rewardsEmpty, so it is true exactly when there are no main
			// rewards.
			_animatorController.setParameter (AnimatorParameter.booling ("RewardsAppeared", rewardsEmpty));
		}

		public void setButtons(BattleEndMode battleEndMode)
		{
			// Close shows for Continue, Retry and NextBattle and claim only for Claim; its label
			// reads exit when a retry or next-battle button is shown beside it, and continue
			// otherwise.
			_closeButton.gameObject.SetActive (battleEndMode == BattleEndMode.Continue || battleEndMode == BattleEndMode.Retry || battleEndMode == BattleEndMode.NextBattle);
			_claimButton.gameObject.SetActive (battleEndMode == BattleEndMode.Claim);
			var locale = battleEndMode == BattleEndMode.Retry || battleEndMode == BattleEndMode.NextBattle ? "exit" : "continue";
			GetComponent<GUILocalized>().translate(locale, _closeButton.GetComponentInChildren<Text>());
			nextBattleButton.gameObject.SetActive (battleEndMode == BattleEndMode.NextBattle);
			retryButton.gameObject.SetActive (battleEndMode == BattleEndMode.Retry);
		}
	}
}
