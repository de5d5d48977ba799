/*
 * Controls the hero task window. It pushes the model's task list to the view, opens a preparation
 * window for a chosen task and sends claim and start requests to the model. Whenever the task list
 * changes, it reschedules removal timers for running tasks. Each timer removes a task from the
 * view five minutes before the task ends. Closing the list window runs Dispose and marks new-task
 * notifications as seen.
 */
using System.Collections.Generic;
using Core;
using Data;
using Data.GameObjects;
using Game.Auxiliary;
using GameGUI.ListView;
using GameGUI.Notification;
using Server;

namespace GameGUI.Windows.HeroTask
{
	public class HeroTasksPresenter
	{
		private const string LogTag = "HeroTasksPresenter";

		private readonly ILog _log;
		private readonly IScheduler _scheduler;
		private readonly IGUIManager _guiManager;
		private readonly IServerTime _serverTime;
		private readonly Game.Notifications.IGameNotifications _gameNotifications;
		private readonly IHeroTasksModel _model;
		private readonly IHeroTasksList _view;
		private readonly ISmartFactory<IBattlePrepareModel> _prepareModelFactory;

		/// <summary>
		/// Handles of the pending removal timers; they are cleared and rebuilt on every task
		/// change.
		/// </summary>
		private readonly List<ISchedulerTask> _preliminaryEndTasks = new List<ISchedulerTask>();

		/// <summary>
		/// Created lazily on the first preparation and reused afterward; disposed in Dispose.
		/// </summary>
		private IBattlePrepareModel _prepareModel;
		private IHeroTaskPrepare _prepareView;

		public HeroTasksPresenter(ILog log, IScheduler scheduler, IGUIManager guiManager, IServerTime serverTime, 
			IHeroTasksModel model, ISmartFactory<IBattlePrepareModel> prepareModelFactory, IGUINotificationAggregator notificationAggregator,
			Game.Notifications.IGameNotifications gameNotifications)
		{
			_log = log;
			_scheduler = scheduler;
			_guiManager = guiManager;
			_serverTime = serverTime;
			_gameNotifications = gameNotifications;
			_model = model;

			_prepareModelFactory = prepareModelFactory;

			_view = _guiManager.loadWindow<HeroTasksListWindow>();
			_view.onPrepare += showPrepare;
			_view.onClaim += item =>
			{
				// The reward animation starts from the claim button's position once the model
				// returns the reward.
				_model.claim(item.data.id, recompense =>
				{
					RewardBlender.load().showUI(item.claimButtonPosition, recompense);
				});
			};
			_view.onClosed += view => Dispose();
			_view.onClosed += __ => notificationAggregator.seenNotifications(NotificationType.HeroTaskNew);
			
			// Subscribe first, then run the handler once by hand so the view gets the current
			// tasks before it is shown.
			_model.onHeroTasksChanged += onHeroTasksChanged;
			onHeroTasksChanged();
			_view.show();
		}
		
		private void Dispose()
		{
			clearPreliminaryEndTasks();
			_model.onHeroTasksChanged -= onHeroTasksChanged;

			if (_prepareModel != null)
				_prepareModel.Dispose();
		}

		/// <summary>
		/// Input blocked by the attack handler in showPrepare is unblocked here, because a change
		/// in the tasks is taken as the reply to a start request. An open preparation window is
		/// then closed.
		/// </summary>
		private void onHeroTasksChanged()
		{
			clearPreliminaryEndTasks();
			createPreliminaryEndTasks();
			_view.replace(_model.tasks);
			TheGame.ioc.getClass<IGameEffects>(false).unblockInput(BlockSender.Task);

			if (_prepareView != null) ((IGUIDialog)_prepareView).close(true, true);
		}

		private void showPrepare(HeroTaskItem taskItem)
		{
			var wrapper = taskItem.data;
			_prepareModel = _prepareModel ?? _prepareModelFactory.create() as IBattlePrepareModel;
			// Empties the team so each preparation starts from no selected heroes.
			_prepareModel.teamHeroesModel.replace(null);
			_prepareModel.teamHeroesModel.refresh();

			_prepareView = _guiManager.loadWindow<HeroTaskPrepareWindow>();
			_prepareView.update(wrapper);
			// The filter reads the window's current tab each time it runs, not the tab at
			// subscription time.
			_prepareModel.inventoryHeroesModel.filter(playerHero => meetsTabAndRequirement(_prepareView.currentTab, playerHero, wrapper.data));
			_prepareModel.inventoryHeroesModel.refresh();

			_prepareView.onAttack += () =>
			{
				// Input stays blocked until onHeroTasksChanged runs.
				TheGame.ioc.getClass<IGameEffects>(false).blockInput(false, isBlocked: true, sender: BlockSender.Task);
				_model.start(wrapper.id, _prepareModel.teamHeroesModel.current.ConvertAll(hero => hero.id));
			};
			_prepareView.onHeroAdd += id => _prepareModel.swapHeroes(null, id);
			_prepareView.onHeroRemove += _prepareModel.removeTeamHero;
			_prepareView.setModels(taskItem.requirementModel, _prepareModel.teamHeroesModel, _prepareModel.inventoryHeroesModel);
			_prepareView.show();
		}

		/// <summary>
		/// A hero passes only if its effectiveness matches the tab (effective heroes for the
		/// Effective tab, non-effective for any other tab) and it meets at least one entry of the
		/// task's team requirements. An empty requirement list always gives false.
		/// </summary>
		public static bool meetsTabAndRequirement(BattlePrepareWindow.Tabs tab, PlayerHero playerHero, HeroTaskData taskData)
		{
			var query = tab == BattlePrepareWindow.Tabs.Effective
				? playerHero.isEffective()
				: !playerHero.isEffective();

			if (!query) return false;

			var heroTaskRequirements = taskData.team;
			for (int playerRequirementIdx = 0; playerRequirementIdx < heroTaskRequirements.Count; playerRequirementIdx++)
			{
				var heroRequirement = heroTaskRequirements[playerRequirementIdx];

				if (!playerHero.meets(heroRequirement)) continue;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Takes object because it is the scheduler's callback and gets the wrapper as its
		/// argument.
		/// </summary>
		private void removeTask(object wrapperObj)
		{
			var wrapper = (HeroTaskWrapper)wrapperObj;

			_view.remove(wrapper);

			// Also closes the preparation window when it shows the task being removed.
			if (_prepareView.isLoaded() && _prepareView.wrapper.id == wrapper.id)
			{
				_prepareView.close();
			}
		}

		private void createPreliminaryEndTasks()
		{
			var wrappers = _model.tasks;
			for (int i = 0; i < wrappers.Count; i++)
			{
				var wrapper = wrappers[i];
				// Only tasks in progress with a non-negative end time get a timer.
				if (wrapper.data.status != HeroTaskData.Status.IN_PROGRESS || wrapper.data.ending_at < 0) continue;

				// For example, ending_at 10000 with now 9000 gives 10000 - 9000 - 300 = 700
				// seconds, scheduled as 700000 ms.
				var timeToEnd = wrapper.data.ending_at - _serverTime.nowTimestamp - 300L; // offset for 5 minutes

				// A task already inside the five-minute window is removed at once.
				if (timeToEnd < 0)
				{
					removeTask(wrapper);
				}
				else
				{
					var task = _scheduler.schedule((int)timeToEnd * 1000, removeTask, wrapper);
					_preliminaryEndTasks.Add(task);

					_log.LogFormat(LogTag, "created preliminary end for '{0}' in '{1}' seconds", wrapper.id, timeToEnd);
				}		
			}
		}

		/// <summary>
		/// Cancels every pending timer so none fires for a stale task list.
		/// </summary>
		private void clearPreliminaryEndTasks()
		{
			for (int i = 0; i < _preliminaryEndTasks.Count; i++)
			{
				_scheduler.remove(_preliminaryEndTasks[i]);
			}

			_preliminaryEndTasks.Clear();
		}
	}
}
