/*
 * Builds the clan boss list window. On construction it loads the window, fills two list models
 * from the clan event library, hands them to the window and shows it. Only templates of boss type
 * are used, and each one is sorted by its current state into the available or the unavailable
 * model. When the window binds a list item, a separate BossPresenter is created for that item.
 * Closing the window clears the ClanBossStart notifications.
 */
using System.Collections.Generic;
using Core;
using Game.Clan.Event;
using GameGUI.ListView;
using GameGUI.Notification;
using GameGUI.Windows.Clan;
using Data;

namespace GameGUI.Windows
{
	public class BossListPresenter
	{
		private readonly IEventDispatcher _eventDispatcher;
		private readonly ILocalization _localization;
		private readonly IGUIManager _guiManager;
		private readonly IClanModel _clanModel;
		private readonly Server.IServerTime _serverTime;
		private BossListWindow _view;

		/// <summary>
		/// Resolved on first use. `update` reads both its key list and each template from it.
		/// </summary>
		private LazyInjection<Game.ISimpleLibrary<ClanEventTemplate>> _clanEventLibrary = new LazyInjection<Game.ISimpleLibrary<ClanEventTemplate>>();
		private readonly ItemsListViewModel<ClanEventWrapper> _availableBossModel = new ItemsListViewModel<ClanEventWrapper>();
		private readonly ItemsListViewModel<ClanEventWrapper> _unavailableBossModel = new ItemsListViewModel<ClanEventWrapper>();

		public BossListPresenter(IEventDispatcher eventDispatcher, ILocalization localization, IGUIManager guiManager, IClanModel clanModel, Server.IServerTime serverTime, IGUINotificationAggregator notificationAggregator)
		{
			_eventDispatcher = eventDispatcher;
			_localization = localization;
			_guiManager = guiManager;
			_clanModel = clanModel;
			_serverTime = serverTime;

			// The handlers must be wired before `init`, because `init` is what makes the window's
			// lists start binding items.
			_view = _guiManager.loadWindow<BossListWindow>();

			_view.onSetData += setBossData;

			_view.onClosed += (_) =>
				notificationAggregator.removeNotifications(NotificationType.ClanBossStart);
			// The models are filled before `init` runs. `BossListWindow.init` reads the
			// unavailable count once to decide whether the tab panel exists, so an empty model at
			// that point would hide the tabs.
			update();
			_view.init(_availableBossModel, _unavailableBossModel);
			_view.show();
		}
		
		private void setBossData(ClanEventWrapper clanEvent, BossViewItem bossView)
		{
			// Each bound item gets its own presenter from the IoC container. It receives no
			// enemies, which makes `BossPresenter.init` fall back to an unknown hero. It also
			// receives no mediator.
			var presenter = IoCUtility.instantiateWithDependencies<BossPresenter>(TheGame.ioc);
			presenter.init(bossView, clanEvent.ident, null, null);
		}

		private void update()
		{
			List<ClanEventWrapper> availableActiveBossList = new List<ClanEventWrapper>();
			List<ClanEventWrapper> availableInactiveBossLust = new List<ClanEventWrapper>();
			List<string> ids = _clanEventLibrary.instance.keys;

			foreach (string bossId in ids)
			{
				ClanEventTemplate bossTemplate = _clanEventLibrary.instance.itemById(bossId);
				// Non-boss clan events share the library and are skipped.
				if (bossTemplate.type != ClanEventType.boss)
					continue;
				ClanEventWrapper boss = new ClanEventWrapper(bossId);
				// Only the not_available state goes to the second list. Every other state, for
				// example cooldown or finished, counts as available.
				if (boss.state == ClanEventWrapper.ClanEventState.not_available)
					_unavailableBossModel.add(boss);
				else 
					_availableBossModel.add(boss);
			}
			// A plain list model shows what it holds from its refresh on.
			_availableBossModel.refresh();
			_unavailableBossModel.refresh();
		}
	}
}
