/*
 * A Unity dialog with two boss lists, one for bosses that can be acted on and one for unavailable
 * bosses, switched by a tab panel. `Awake` creates the panel, enables each tab only while its
 * model has items, and shows one list parent per selected tab. `init` takes the presenter's
 * models, forwards every item binding through `onSetData` together with the row's BossViewItem,
 * and attaches the models to the list views. The tab panel is kept only if the unavailable model
 * had items at `init` time.
 */
using UnityEngine;
using GameGUI.ListView;
using UnityEngine.UI;
using Core;
using Game.Clan.Event;
using System;

namespace GameGUI.Windows
{
	public class BossListWindow : GUIDialog
	{
		[SerializeField]
		ItemsListView _availableBossList;
		[SerializeField]
		ItemsListView _unavailableBossList;

		[SerializeField]
		GameObject _bossItemPrefab;

		public enum Tabs
		{
			Active,
			Unavailable
		}

		TabPanel<Tabs> _tabPanel;

		private ItemsListViewModel<ClanEventWrapper> _availableBossModel;
		private ItemsListViewModel<ClanEventWrapper> _unavailableBossModel;

		/// <summary>
		/// Raised for each row bound by either list. The presenter subscribes to it to attach a
		/// BossPresenter to the row.
		/// </summary>
		public event Action<ClanEventWrapper, BossViewItem> onSetData;

		public void init(ItemsListViewModel<ClanEventWrapper> availableBossModel, ItemsListViewModel<ClanEventWrapper> unavailableBossModel)
		{
			_availableBossModel = availableBossModel;
			_unavailableBossModel = unavailableBossModel;

			_availableBossList.onSetData += (data, obj) =>
			{
				// Rows are activated here because the prefab they come from is deactivated in
				// `Start`.
				obj.SetActive(true);
				if (onSetData != null)
					onSetData(data as ClanEventWrapper, obj.GetComponent<BossViewItem>());
			};
			_unavailableBossList.onSetData += (data, obj) =>
			{
				obj.SetActive(true);
				if (onSetData != null)
					onSetData(data as ClanEventWrapper, obj.GetComponent<BossViewItem>());
			};
			
			_availableBossList.viewModel = availableBossModel;
			_unavailableBossList.viewModel = unavailableBossModel;
			
			
			// Checked once. Later refreshes re-evaluate the tab predicates only when the panel was
			// kept here; otherwise it stays hidden for the window's lifetime.
			if (unavailableBossModel.count > 0)
			{
				_availableBossModel.onRefresh += _tabPanel.refresh;
				_unavailableBossModel.onRefresh += _tabPanel.refresh;
			}
			else
			{
				_tabPanel.gameObject.SetActive(false);
			}
		}
		protected override void Awake()
		{
			base.Awake();
			_tabPanel = TabPanel.createAfterDivider(gameObject).init<Tabs>((tab) =>
				{
					switch (tab)
					{
						case Tabs.Active:
							return _availableBossModel.count > 0;
						case Tabs.Unavailable:
							return _unavailableBossModel.count > 0;
					}
					return false;
				});
			_tabPanel.onSelected += (tab) =>
				{
					// The list's parent object is switched rather than the list itself. Any tab
					// other than Active shows the unavailable list.
					_availableBossList.transform.parent.gameObject.SetActive(tab == BossListWindow.Tabs.Active);
					_unavailableBossList.transform.parent.gameObject.SetActive(tab != BossListWindow.Tabs.Active);
				};
			// Active is the default tab when the window opens.
			_tabPanel.currentTab = Tabs.Active;
		}

		protected override void Start()
		{
			base.Start();
			_bossItemPrefab.gameObject.SetActive(false);
		}

	}
}
