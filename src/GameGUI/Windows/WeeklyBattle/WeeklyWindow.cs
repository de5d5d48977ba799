/*
 * View for the weekly battle. Write-only properties push text, colours and sprites into serialized
 * UI fields. Day entries are cloned from a hidden template and tracked so they can be destroyed
 * and re-flagged, and enemies are rebuilt as portrait widgets. lockMe puts a lockable overlay over
 * the attack button's parent, and the attack button raises onAttack.
 */
using System;
using System.Collections.Generic;
using Data.GameObjects;
using Game.Auxiliary;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows
{
	/// <summary>
	/// Weekly battle window: the days of the week, today's faction with its enemies and reward,
	/// and the attack button.
	/// </summary>
	public class WeeklyWindow : GUIDialog, IWeeklyView
	{
		[SerializeField] private Text _title;
		[SerializeField] private Text _day;
		[SerializeField] private Text _currentDayTitle;
		[SerializeField] private Text _currentDayDescription;
		[SerializeField] private Image _currentDayImage;
		[SerializeField] private Transform _days;
		[SerializeField] private WeeklyDay _dayPrefab;
		[SerializeField] private Transform _enemies;
		[SerializeField] private GameObject _completed;
		[SerializeField] private GameObject _rewardBlock;
		[SerializeField] private Text _rewardTitle;
		[SerializeField] private RewardPanel _reward;
		[SerializeField] private Button _attackButton;

		private readonly List<WeeklyDay> _createdDays = new List<WeeklyDay>();

		public event Action onAttack;

		public string title { set { _title.text = value; } }
		public string day { set { _day.text = value; } }
		public Color dayColor { set { _day.color = value; } }
		public string currentDayTitle { set { _currentDayTitle.text = value; } }
		public string currentDayDescriptionState { set { _currentDayDescription.text = value; } }
		public Color currentDayColor { set { _currentDayTitle.color = value; } }
		public Sprite currentDayImage { set { _currentDayImage.sprite = value; } }
		public bool attackButtonActive { set { _attackButton.gameObject.SetActive(value); } }

		public LockableContainer locker { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			_dayPrefab.gameObject.SetActive(false);
			_attackButton.onClick.AddListener(() => onAttack?.Invoke());
		}

		public void setEnemies(GOHero[] enemies)
		{
			// Existing portraits are destroyed first, so a null array leaves the enemy area empty.
			Platform.SceneUtils.destroyChildren(_enemies, true);
			if (enemies == null)
				return;
			foreach (var enemy in enemies)
			{
				var portrait = guiLoader.instance.loadWidget<HeroPortrait>(_enemies, false);
				portrait.initFromCast(enemy, HeroPortrait.HeroPortraitSize.Normal);
			}
		}

		public void setCurrentDayIndex(int index, bool completed)
		{
			_completed.SetActive(completed);
			// Only days already made by createDay are flagged, so this call must follow them. An
			// index of -1 or past the end flags none.
			for (int i = 0; i < _createdDays.Count; i++)
				_createdDays[i].current = i == index;
		}

		public void clearDays()
		{
			// Only tracked clones are destroyed; the hidden template is never added to the list.
			_createdDays.ForEach(day => Destroy(day.gameObject));
			_createdDays.Clear();
		}

		public WeeklyDay createDay()
		{
			// The template is deactivated in Awake, so each clone is activated explicitly.
			var day = Instantiate(_dayPrefab, _days);
			day.gameObject.SetActive(true);
			_createdDays.Add(day);
			return day;
		}

		public void toggleReward(bool show)
		{
			_rewardBlock.SetActive(show);
		}

		public void setReward(string rewardTitle, RecompenseHelper reward, RecompenseHelper rewardAdditional)
		{
			_rewardTitle.text = rewardTitle;
			_reward.clear();
			_reward.setRewards(reward, rewardAdditional);
		}

		public void hideDayTitle()
		{
			// This hides the day text that the day property writes, not the current-day title.
			_day.gameObject.SetActive(false);
		}

		public void lockMe(string lockedText, LockReason reason)
		{
			// The container is created on the first lock and reused after that, and it is
			// re-initialised with the attack button each time.
			locker = locker ?? new LockableContainer();
			locker.init(null, _attackButton.gameObject);
			locker.lockMe(this, _attackButton.transform.parent, lockedText, null, reason);
		}

		public void unlockMe()
		{
			locker.unlockNotNull();
		}
	}
}
