/*
 * Drives the weekly battle window. init loads the window, subscribes to attack and close, builds a
 * day strip from the ordered weekly factions, fills in today's faction, reward and enemies, and
 * locks the window in the Locked state. Attacking sets a flag and closes the window; the close
 * handler then raises onNext, while any other close dispatches the zoom-stop event.
 */
using System;
using Core;
using Data;
using Data.GameObjects;
using Game.MapObjects.Data;
using Game.Mission;
using Game.Quest;

namespace GameGUI.Windows
{
	/// <summary>
	/// Weekly battle preview: the week's factions by day, today's faction, its enemies and the day
	/// mission's reward. Reports onNext when the player attacks.
	/// </summary>
	public class WeeklyPresenter : IGUIMediatorState
	{
		private const string LocPathBase = "dialog/weekly";

		private readonly IGUIManager _guiManager;
		private readonly ILocalization _localization;
		private readonly IEventDispatcher _eventDispatcher;
		private readonly IMissionHelper _missionHelper;

		private IWeeklyView _view;
		private bool _isAttacking;

		public event Action onNext;

		public WeeklyPresenter(IGUIManager guiManager, ILocalization localization, IEventDispatcher eventDispatcher, IMissionHelper missionHelper)
		{
			_guiManager = guiManager;
			_localization = localization;
			_eventDispatcher = eventDispatcher;
			_missionHelper = missionHelper;
		}

		public void init(MapObjectWeekly data, GOHero[] enemies = null)
		{
			_view = _guiManager.loadWindow<WeeklyWindow>();
			_view.onAttack += onAttack;
			_view.onClosed += onClosed;
			_view.title = _localization.localizedOrKey(LocPathBase, "title");

			var factions = WeeklyQuestHelper.getOrderedWeeklyFactions();
			bool weeklyStarted;
			var current = WeeklyQuestHelper.getCurrentWeeklyFaction(factions, out weeklyStarted);
			// With no current faction the index is -1, so no day is flagged as earlier and
			// setCurrentDayIndex marks none as current.
			var currentIndex = current.HasValue ? factions.IndexOf(current.Value) : -1;
			var days = LocPath.DaysShort;
			_view.clearDays();
			for (int i = 0; i < factions.Count; i++)
				_view.createDay().init(days[i % days.Length], factions[i].factionColor(), i < currentIndex);
			_view.setCurrentDayIndex(currentIndex, data.state == MapObjectWeekly.State.Finished);

			if (current.HasValue)
			{
				var faction = current.Value;
				_view.day = data.currentDay;
				_view.dayColor = faction.factionColor();
				_view.currentDayTitle = _localization.localizedOrKey(LocPath.Hero.Faction(faction));
				_view.currentDayColor = faction.factionColor();
				_view.currentDayDescriptionState = _localization.localizedOrKey(LocPathBase, "state/" + data.state.ToString().ToLower());
				// The reward comes from a mission whose id passes isWeeklyDay and contains the
				// faction's name. Without such a mission the reward block stays hidden.
				var mission = _missionHelper.getMission(id => WeeklyQuestHelper.isWeeklyDay(id) && id.Contains(faction.ToString()));
				_view.toggleReward(mission != null);
				if (mission != null)
					_view.setReward(_localization.localizedOrKey(LocPathBase, "reward"), mission.missionTemplate.level_rewards, null);
			}
			else
			{
				_view.hideDayTitle();
				_view.toggleReward(false);
			}

			_view.setEnemies(enemies);
			// Attack is offered only while the state is Active and there is at least one enemy.
			_view.attackButtonActive = enemies != null && enemies.Length > 0 && data.state == MapObjectWeekly.State.Active;
			if (data.state == MapObjectWeekly.State.Locked)
				_view.lockMe(_localization.localizedOrKey("dialog/general/button/unlock_story"), LockReason.Requirement);
			_view.show();
		}

		private void onAttack()
		{
			_isAttacking = true;
			_view.close(true);
		}

		private void onClosed(IGUIView view)
		{
			// If nothing subscribes to onNext, even an attack ends in the zoom-stop event.
			if (_isAttacking && onNext != null)
				onNext();
			else
				_eventDispatcher.executeEventImmediately("interact_with_zoomed_stop");
		}
	}
}
