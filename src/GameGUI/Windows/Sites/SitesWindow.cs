/*
 * Shows PvP sites in a list with Active and Unavailable tabs, and builds each row from the
 * SiteWrapper's data. Awake connects the list, the view model and a hidden tab panel. Each refresh
 * of the view model updates the tab panel and calls TryReady, so a presenter's replace call both
 * refills the list and can complete readiness. The tabs filter on isActive, but providePrefab
 * picks the row prefab from the type of the data object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameGUI.ListView;

namespace GameGUI.Windows.Sites
{
	public class SitesWindow : GUIDialog, ISitesView
	{
		public enum Tabs
		{
			Active,
			Unavailable
		}

		[SerializeField]
		private ItemsListView _sitesList;
		private TabPanel<Tabs> _tabPabel;

		private ItemsListViewModel<SiteWrapper> _sitesViewModel;

		#region IIPvBuildingsView

		public Action<string> onTransportToBuilding{ get; set; }
		public Action<string> onAttackPvPBuilding{ get; set; }
		public Action<string, Action<Game.Auxiliary.RecompenseHelper>> onClaimReward{ get; set; }

		#endregion

		#region implementations

		/// <summary>
		/// Sets up the tab panel before the view model is assigned to the list. Each tab reports
		/// whether any site matches its filter.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			_sitesList.prefabSelection = providePrefab;
			_sitesList.onSetData += (data, siteGO)=>
			{
				siteGO.GetComponent<ISiteView>().setData(data);
				siteGO.SetActive(true);
			};

			_sitesViewModel = new ItemsListViewModel<SiteWrapper>();

			_tabPabel = TabPanel.createAfterDivider(gameObject).init<Tabs>((Tabs tab) =>
				{
					if(tab == Tabs.Active)
						return _sitesViewModel.has((SiteWrapper wrapper) => { return wrapper.isActive; });
					else
						return _sitesViewModel.has((SiteWrapper wrapper) => { return wrapper.isActive == false; });
				});

			_tabPabel.gameObject.SetActive(false);
			_tabPabel.onSelected += (tab)=>
			{
				if(tab == Tabs.Active)
					_sitesViewModel.filter((SiteWrapper wrapper) => { return wrapper.isActive; });
				else
					_sitesViewModel.filter((SiteWrapper wrapper) => { return wrapper.isActive == false; });

				_sitesViewModel.refresh();
			};

			// Selects Active as the starting tab.
			_tabPabel.currentTab = Tabs.Active;

			_sitesList.viewModel = _sitesViewModel;
			// Each refresh also updates which tabs have entries and lets the dialog try to become
			// ready.
			_sitesViewModel.onRefresh += _tabPabel.refresh;
			_sitesViewModel.onRefresh += TryReady;
			loadingActive = true;
		}

		protected override void OnDestroy()
		{
			_sitesViewModel.onRefresh -= TryReady;
			base.OnDestroy();
		}

		public void replace(IList<SiteWrapper> data)
		{
			// The loading indicator stays on while the list is null or empty, for example before
			// the model has any sites.
			loadingActive = data == null || data.Count == 0;
			_sitesViewModel.replace(data);
			_sitesViewModel.refresh();
		}

		/// <summary>
		/// Expects at least two prefabs: index 0 for building wrappers, which are active sites, and
		/// index 1 for templates. Any other data type is logged as an error and returns null.
		/// </summary>
		private GameObject providePrefab(GameObject[] prefabs, object data)
		{
			var localData = ((SiteWrapper)data).data;
			if(localData is Game.PvP.Building.PvPBuildingWrapper)
				return prefabs[0];
			else if(localData is Game.PvP.Building.PvPBuildingTemplate)
				return prefabs[1];
			else
				Debug.LogError("Unknown data type!");

			return null;
		}

		#endregion
	}
}
