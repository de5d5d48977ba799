/*
 * Lets the player pick a team for one hero task. The dialog shows the task's title and description
 * and three list views whose models the caller hands in through setModels. The inventory list is
 * filtered by the selected tab and the task's requirements through
 * HeroTasksPresenter.meetsTabAndRequirement. The window never changes the team itself. A click on
 * a hero becomes onHeroRemove or onHeroAdd carrying the hero id, and the attack button raises
 * onAttack, so the subscriber does the work and refreshes the models. lockMe lays a lock over the
 * attack button's parent.
 */
using System;
using Data;
using Data.GameObjects;
using GameGUI.ListView;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.HeroTask
{
	/// <summary>
	/// Team pick for one hero task: its requirements, the picked team and the heroes that may go,
	/// by tab (available or recovering). A click on a hero adds it to the team or takes it out.
	/// </summary>
	public class HeroTaskPrepareWindow : GUIDialog, IHeroTaskPrepare, IItemClickedListener
	{
		[SerializeField] private Text _title;
		[SerializeField] private Text _description;
		[SerializeField] private TabPanel _tabPanel;
		[SerializeField] private ItemsListView _requirements;
		[SerializeField] private ItemsListView _team;
		[SerializeField] private ItemsListView _inventory;
		[SerializeField] private Button _attackButton;

		private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
		/// <summary>
		/// The values come in enum declaration order, the same order as the names given to the tab
		/// panel in Awake, so a tab index maps to the same value here.
		/// </summary>
		private readonly BattlePrepareWindow.Tabs[] _tabs = (BattlePrepareWindow.Tabs[])Enum.GetValues(typeof(BattlePrepareWindow.Tabs));
		private ItemsListViewEventModel<PlayerHero> _inventoryModel;
		private BattlePrepareWindow.Tabs _currentTab;

		public event Action<string> onHeroAdd;
		public event Action<string> onHeroRemove;
		public event Action onAttack;

		public HeroTaskWrapper wrapper { get; private set; }
		public LockableContainer locker { get; private set; }

		public BattlePrepareWindow.Tabs currentTab
		{
			get { return _currentTab; }
			set
			{
				_currentTab = value;
				// If this runs before setModels and update, it only stores the tab. The filter is
				// applied the next time the tab is set with both present.
				if (_inventoryModel == null || wrapper == null)
					return;
				// The filter closure reads _currentTab and wrapper.data when it is evaluated.
				_inventoryModel.filter(hero => HeroTasksPresenter.meetsTabAndRequirement(_currentTab, hero, wrapper.data));
				_inventoryModel.refresh();
			}
		}

		protected override void Awake()
		{
			base.Awake();
			_attackButton.onClick.AddListener(() => onAttack?.Invoke());
			// The tab labels are the raw enum names, not localized text.
			_tabPanel.init(Enum.GetNames(typeof(BattlePrepareWindow.Tabs)));
			_tabPanel.onSelected += index => currentTab = _tabs[index];
			_requirements.onSetData = (data, item) => item.GetComponent<HeroRequirementItem>().show((HeroRequirement)data);
			_team.onSetData = setHero;
			_inventory.onSetData = setHero;
		}

		public void update(HeroTaskWrapper data)
		{
			wrapper = data;
			_title.text = _localization.instance.localizedOrKey(data.data.l10n.title);
			_description.text = _localization.instance.localizedOrKey(data.data.l10n.description);
		}

		public void setModels(ItemsListViewModel<HeroRequirement> requirementViewModel, ItemsListViewEventModel<PlayerHero> team, ItemsListViewEventModel<PlayerHero> inventory)
		{
			_requirements.viewModel = requirementViewModel;
			_team.viewModel = team;
			_inventoryModel = inventory;
			_inventory.viewModel = inventory;
		}

		/// <summary>
		/// The list view that was clicked decides the event. A hero in the team is removed, a hero
		/// in the inventory is added, and a click anywhere else is ignored.
		/// </summary>
		public void onItemClicked(GameObject itemGameObject, object itemData, ItemsListView handlerListView)
		{
			var hero = itemData as PlayerHero;
			if (hero == null)
				return;
			if (handlerListView == _team)
				onHeroRemove?.Invoke(hero.id);
			else if (handlerListView == _inventory)
				onHeroAdd?.Invoke(hero.id);
		}

		public void lockMe(string lockedText, LockReason reason)
		{
			// The container is made on the first lock and reused for later ones.
			locker = locker ?? new LockableContainer();
			// The attack button is passed to the container before it is locked under the button's
			// parent.
			locker.init(null, _attackButton.gameObject);
			locker.lockMe(this, _attackButton.transform.parent, lockedText, null, reason);
		}

		public void unlockMe()
		{
			locker.unlockNotNull();
		}

		/// <summary>
		/// The team and inventory lists share this row setup, which passes the raw item to the
		/// portrait to cast.
		/// </summary>
		private static void setHero(object data, GameObject item)
		{
			item.GetComponent<HeroPortrait>().initFromCast(data);
		}
	}
}
