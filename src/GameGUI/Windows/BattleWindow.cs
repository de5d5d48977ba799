/*
 * Unity window that shows a battle's name, description, rewards, enemy portraits, an optional
 * captain profile and a fight button that raises onAttack. Its presenter calls the setters after
 * loading it. Awake reads the tutorial-finished flag once and uses it both to show the close
 * button and to decide whether enemy portraits open an info menu. lockMe and unlockMe route
 * locking through a LockableContainer built over the lock image and the fight button.
 */
using System;

using Common;

using Core;

using Data;
using Data.GameObjects;

using Game;
using Game.Auxiliary;
using Game.Quest;

using GameGUI.Animations;
using GameGUI.ListView;
using GameGUI.Other;
using GameGUI.Widgets;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows
{
	public class BattleWindow : GameplayWindow, IBattleView, ILockableView
	{
		#region UI fields
		[SerializeField]
		private Text _battleType;
		[SerializeField]
		private TextMeshProUGUI _battleName;
		[SerializeField]
		private Image _missionLocked;
		[SerializeField]
		private GameObject _descriptionText;
		[SerializeField]
		private GameObject _rewardsText;
		[SerializeField]
		private RewardPanel _rewardPanel;
		[SerializeField]
		private ItemsListView _enemiesList;
		[SerializeField]
		private Button _fightButton;
		[SerializeField]
		private GameObject captainGameObject;
		#endregion

		private HeroPortraitInfoMenu _heroInfoMenu;

		public LockableContainer locker { get; private set; }

		public event Action onAttack;

		public Color titleColor { set { _battleName.color = value; } }

		public bool fightButtonActive { set { _fightButton.gameObject.SetActive (value); } }

		public void battleType(string type, string id)
		{
			localization.translate (type, _battleType, id);
			localization.translate (type, _battleName, id);

			var description = _descriptionText.GetComponentInChildren<Text> ();
			localization.translate (type, description, id);
			// The description block is hidden when translation leaves its text empty.
			_descriptionText.SetActive (!string.IsNullOrEmpty (description.text));
		}

		public void setRewards(RecompenseHelper rewards, RecompenseHelper rewardAdditional)
		{
			var recompenseInfo = RecompenseHelperInfo.getInfo (rewards);
			// The rewards label depends on the main rewards only, while the panel receives both
			// sets.
			_rewardsText.SetActive (!recompenseInfo.isEmpty);

			_rewardPanel.setRewards (rewards, rewardAdditional);
		}

		public void setEnemies(GOHero[] enemies)
		{
            // Null or empty input hides the list and leaves its previous view model in place.
            if (enemies == null || enemies.Length == 0)
            {
                _enemiesList.gameObject.SetActive(false);
                return;
            }

			_enemiesList.viewModel = new ItemsListViewModel<GOHero> (enemies);
			_enemiesList.gameObject.SetActive (true);
		}

		public void setCaptainVisible(bool visible)
		{
			captainGameObject.SetActive (visible);
		}

		private ProfileView createProfileView()
		{
			// Each call loads a profile widget under the placeholder's parent and moves it to sit
			// right after the placeholder.
			var captain = guiLoader.instance.loadWidget<ProfileView> (captainGameObject.transform.parent);
			captain.transform.SetSiblingIndex (captainGameObject.transform.GetSiblingIndex () + 1);
			captain.init (100f);

			return captain;
		}

		public void setCaptain(long userId)
		{
			var captain = createProfileView ();
			captain.update (userId.ToString());
		}

		public void setCaptain(long userId, Sprite avatar, string userName, ProfileStatus status, long last_online, bool locked)
		{
			var captain = createProfileView ();
			captain.update (userId, avatar, userName, status, last_online, GUIConstant.ColorInfo, locked);
		}

		public void lockMe(string lockedText, LockReason reason)
		{
			// The container is created on the first lock and reused; init runs again on every
			// lock.
			locker = locker ?? new LockableContainer ();
			locker.init (
				new[] {
					_missionLocked.gameObject
				}, new[] {
					_fightButton.gameObject
				});

			locker.lockMe (this, _fightButton.transform.parent, lockedText, null, reason);
		}

		public void unlockMe()
		{
			locker.unlockNotNull ();
		}

		protected override void Awake ()
		{
			base.Awake ();

			// Read once here; closing and enemy inspection stay disabled until the tutorial is
			// finished.
			var tutorialFinished = TheGame.ioc.getClass<IPlayerState>().state.getGlobalFlag(GlobalFlags.tutorial_finished);
			_closeButton.gameObject.SetActive(tutorialFinished);

			_enemiesList.onSetData += (data, go) => {
				var heroPortrait = go.GetComponent<HeroPortrait>();
				heroPortrait.initFromCast (data, HeroPortrait.HeroPortraitSize.Normal);
				if (tutorialFinished) {
					// One info menu is loaded from the first portrait and shared by all later
					// ones.
					_heroInfoMenu = _heroInfoMenu ?? HeroPortraitInfoMenu.load (heroPortrait);

					HeroPortraitInfoMenu.append (heroPortrait, _heroInfoMenu);
				} else {
					heroPortrait.interactable = false;
				}
			};

			_fightButton.onClick.AddListener(() => { if (onAttack != null) onAttack ();});
		}
	}
}
