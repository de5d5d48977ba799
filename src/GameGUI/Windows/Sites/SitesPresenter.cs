/*
 * Wires the sites window to the sites model. Once the view is ready it fills the list, on show it
 * calls the model's init, and every model update refills the list. Actions from the view are
 * forwarded to the model or to the region transporter. On close the presenter disposes the model,
 * drops its own subscription and clears the new-building and to-capture notifications.
 */
using System;

using Core;

using Game;
using Game.Mission;

using GameGUI.Notification;

namespace GameGUI.Windows.Sites
{
	public class SitesPresenter : IDisposable
	{
		private const string LogTag = "SitesPresenter";

		private readonly ILog _log;

		private readonly IRegionTransporter _regionTransporter;

		private readonly ISitesModel _sitesModel;
		private readonly ISitesView _sitesView;

		public SitesPresenter(
			IGUIManager guiManager,
			ILog log,
			IGUINotificationAggregator notificationAggregator,
			ISmartFactory<ISitesModel> sitesModelFactory,
			IRegionTransporter regionTransporter
		)
		{
			_log = log;
			_regionTransporter = regionTransporter;

			//instances
			_sitesModel = sitesModelFactory.create() as ISitesModel;
			_sitesView = guiManager.loadWindow<SitesWindow>();

			_sitesModel.onSiteUpdated += updatePage;

			_sitesView.onTransportToBuilding += transportToPvpBuilding;
			_sitesView.onAttackPvPBuilding += onAttackPvPBuildingHandler;
			_sitesView.onClaimReward += onClaimRewardHandler;

			_sitesView.onClosed += (_)=>
			{
				_sitesModel.Dispose();
			};

			// The first fill waits for the view to be ready once, so the list is not set before
			// the window has set itself up.
			_sitesView.onReadyOnce += (_)=>
			{
				updatePage();
			};

			_sitesView.onShown += (_)=>
			{
				_sitesModel.init();
			};

			_sitesView.show();

			// Closing runs all onClosed handlers, which together dispose the model, unsubscribe
			// updatePage and clear both notification types.
			_sitesView.onClosed += (view)=>
			{
				Dispose();
			};
				
			_sitesView.onClosed += (view)=>
			{
				notificationAggregator.removeNotifications(NotificationType.PvPBuildingNew);
			};

			_sitesView.onClosed += (view)=>
			{
				notificationAggregator.removeNotifications(NotificationType.PvPBuildingToCapture);
			};
		}

		public void Dispose()
		{
			_sitesModel.onSiteUpdated -= updatePage;
		}

		public void transportToPvpBuilding(string buildingType)
		{
			// The window stays open when the transporter reports failure.
			if(_regionTransporter.transportToPvpBuilding(buildingType))
				_sitesView.close();
		}

		public void updatePage()
		{
			_log.Log(LogTag, "Updating pvp buildings list");

			_sitesView.replace(_sitesModel.sites);
		}

		public void onAttackPvPBuildingHandler(string buildingName)
		{
			_log.LogFormat(LogTag, "Attacking building {0}", buildingName);

			_sitesView.close();
			// The window closes before the attack starts. No completion callback is passed, and
			// errors go to PvPBuildingHelper.onError.
			_sitesModel.attackPvPBuilding(buildingName, null, Game.PvP.Building.PvPBuildingHelper.onError);
		}

		public void onClaimRewardHandler(string buildingName, Action<Game.Auxiliary.RecompenseHelper> onDone)
		{
			_log.LogFormat(LogTag, "Claim reward {0}", buildingName);
			_sitesModel.claimReward(buildingName, onDone, Game.PvP.Building.PvPBuildingHelper.onError);
		}
	}
}
