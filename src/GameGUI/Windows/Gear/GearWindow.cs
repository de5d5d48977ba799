/*
 * Shows one gear item's picture, name with count, description and stats, in one of two modes: an
 * inventory mode that lists the heroes who can use the item, or a hero-slot mode with add and
 * craft buttons and a gear tree sub-window. The show methods store the current GearWrapper and
 * redraw the part that fits the mode. The tree and inventory sub-windows are loaded lazily on
 * first use. Gear inventory changes rebuild the wrapper and call show again. While the equipping
 * flag is set, init and show return early.
 */
using System;

using Common;
using UnityEngine;
using UnityEngine.UI;
using Core;
using GameGUI.ListView;
using Game.Gear;
using Data.GameObjects;
using Game.Inventory;
using Game.Auxiliary;
using TMPro;

namespace GameGUI.Windows.Gear
{
	public
	class GearWindow : GUIDialog
	{
		public GearWindow()
		{
		}

		const string					LogTag = "GearWindow";

		readonly LazyInjection<ILog> 		_log = new LazyInjection<ILog>();
		readonly LazyInjection<IGearModel> 	_gearModel = new LazyInjection<IGearModel>();

		[SerializeField] TextMeshProUGUI 	_titleText;
		[SerializeField] Transform			_gearItemParent;
		[SerializeField] TextMeshProUGUI	_nameText;
		[SerializeField] Text				_descriptionText;

		[SerializeField] TextMeshProUGUI	_heroesTitleText;
		[SerializeField] ItemsListView		_heroesSuitableList;
		/// <summary>
		/// Feeds the suitable-heroes list view; Awake sets its sort order and binds it to the list.
		/// </summary>
		readonly ItemsListViewModel<GOHero>	_heroesSuitableModel = new ItemsListViewModel<GOHero>();

		[SerializeField] Button				_addGearButton;
		[SerializeField] PayElement			_craftGearButton;
		[SerializeField] Button				_noRequiredItemsButton;

		GearItem							_gearItem;
		GearStats							_gearStats;

		GearTreeSubWindow 					_gearTreeInstance;
		GearInventorySubWindow				_inventoryInstance;

		/// <summary>
		/// Set from fromHeroSlot when the add or craft button is used; once true, init and show
		/// return early, so the inventory-change callback raised by equipping does not redraw the
		/// window.
		/// </summary>
		bool 								_isEquipping = false;

		GearWrapper							_gearWrapper;

		/// <summary>
		/// -1 means the window was not opened from a hero gear slot, which is the value
		/// fromHeroSlot tests for.
		/// </summary>
		int									_heroGearSlot = -1;

		/// <summary>
		/// Loads the tree sub-window under this transform on first access and routes its clicks to
		/// show, so picking a tree node displays that gear in this window.
		/// </summary>
		GearTreeSubWindow					_gearTree
		{
			get
			{
				if (_gearTreeInstance == null)
				{
					_gearTreeInstance = (GearTreeSubWindow) guiLoader.instance.loadDialog<GearTreeSubWindow>(transform);
					_gearTree.onClicked += show;
					_gearTree.gameObject.SetActive(true);
				}
				return _gearTreeInstance;
			}
		}

		GearInventorySubWindow inventory
		{
			get
			{
				if (_inventoryInstance == null)
				{
					_inventoryInstance = (GearInventorySubWindow) guiLoader.instance.loadDialog<GearInventorySubWindow>(transform);
					_inventoryInstance.gameObject.SetActive(true);
				}
				return _inventoryInstance;
			}
		}

		public PlayerHero	playerHero { get; private set; }

		/// <summary>
		/// The mode is read from whether the heroes list is active; the setter shows the heroes
		/// title and list, or the add button's parent, but never both.
		/// </summary>
		bool				inventoryMode
		{
			get { return _heroesSuitableList.gameObject.activeSelf; }

			set
			{
				_heroesTitleText.transform.parent.gameObject.SetActive(value);
				_heroesSuitableList.gameObject.SetActive(value);
				_addGearButton.transform.parent.gameObject.SetActive(!value);
				
				if (value == true)
					localization.translate("inventory", _titleText);
			}
		}

		public override UIMode uiMode
		{
			get { return inventoryMode ? base.uiMode : UIMode.Background_Labels; }
		}

		bool				fromHeroSlot
		{
			get { return (_heroGearSlot != -1); }
		}

		protected override void Awake()
		{
			base.Awake();

			// Builds the gear icon and stats views from their prefabs; the icon's button is
			// disabled because it is only a display here.
			_gearItem = GUIUtils.dupe<GearItem>(GearItem.prefab());
			_gearItem.defaults(_gearItemParent);
			_gearItem.button.interactable = false;

			_gearStats = GUIUtils.dupe<GearStats>(GearStats.prefab()).defaults(_gearItemParent.parent) as GearStats;
			
			// Adds the gear to the hero's slot through the model and closes; with no slot,
			// _heroGearSlot is passed as -1.
			_addGearButton.onClick.AddListener(() =>
			{
				_isEquipping = fromHeroSlot;
				_gearModel.instance.heroAddGear(playerHero.id, _heroGearSlot);

				close();
			});
			
			// When crafting from a hero slot, both buttons are disabled first so the user cannot
			// press them again; once crafting completes, the add handler equips the result,
			// otherwise the tree highlights the crafted item.
			_craftGearButton.onClickedCheckSuccess = () =>
			{
				_isEquipping = fromHeroSlot;
				if (_isEquipping) 
				{
					_craftGearButton.button.interactable = false;
					_addGearButton.gameObject.SetActive(false);
				}

				_gearModel.instance.gearCraft(_gearWrapper.id, _gearWrapper.tier, () =>
				{
					if (_isEquipping) 
						_addGearButton.onClick.Invoke();
					else
						_gearTree.showCrafted(_gearWrapper.inventoryId);
				});
			};

			_heroesSuitableModel.sort(compareLockedAndRarityAndFaction);
			_heroesSuitableList.onSetData += (dataObj, go) =>
			{
				var data = (GOHero) dataObj;
				var view = go.GetComponent<HeroPortrait>();
				view.disableEpic = true;
				view.interactable = false;
				view.initFrom(data);
				view.toggleAllStats(false);
				
				// Level 0 is the same test the sort comparator uses to group heroes.
				if (data.Level == 0)
					view.colorize(Color.white, 0);
			};
			_heroesSuitableList.viewModel = _heroesSuitableModel;

			// Unsubscribed in OnDestroy so the model does not keep calling into a destroyed
			// window.
			_gearModel.instance.onGearInventoryChanged += onGearInventoryChanged;
		}

		protected override void OnDestroy()
		{
			_gearModel.instance.onGearInventoryChanged -= onGearInventoryChanged;

			base.OnDestroy();
		}

		public
		void init(PlayerHero playerHero)
		{
			if (_isEquipping == true)
				return;

			this.playerHero = playerHero;
		}

		public
		void show(GearWrapper wrapper)
		{
			if (_isEquipping == true)
				return;

			// The stored wrapper and slot are reused by the craft button and by
			// onGearInventoryChanged.
			_gearWrapper = wrapper;
			_heroGearSlot = wrapper.slot;
			
			_gearItem.update(wrapper, true);
			updateText(wrapper);
			
			if (inventoryMode == true)
				updateSuitableHeroes(wrapper);
			else
				updateStatus(wrapper);

			base.show();
			_log.instance.LogFormat(LogTag, "shown '{0}'", wrapper);
		}

		public
		void showInventory()
		{
			inventoryMode = true;

			var gears = _gearModel.instance.inventory();

			inventory.onClicked += item => show(item);

			inventory.show(gears);
			base.show();
		}

		void updateText(GearWrapper wrapper)
		{
			var itemId = wrapper.id;
			var attributes = wrapper.templateTier.attributes;

			localization.translate(_nameText, itemId);
			localization.translate(_descriptionText, itemId);
			// Appends the owned count to the translated name; a count of 3 gives "Name (3)".
			_nameText.text = string.Format("{0} ({1})", _nameText.text, wrapper.count);

			_gearStats.update(attributes, wrapper.heroCritChance);
		}

		void updateStatus(GearWrapper wrapper)
		{
			// Only the tier one above the hero's gear_level can be added; gear_level 2 accepts
			// tier 3 only.
			bool isCurrentLevel = (wrapper.tier == playerHero.gear_level + 1);
			
			RecompenseHelper required = new RecompenseHelper();
			// The model fills required by ref with the crafting cost that the craft button later
			// displays.
			bool showCraftButton 	= (wrapper.status == GearStatus.CraftableNow || wrapper.status == GearStatus.CraftableNowNoCurrency) && _gearModel.instance.canCraftOrHas(wrapper, ref required, forceCraftOne: true);
			_addGearButton.gameObject.SetActive((fromHeroSlot == true) && wrapper.status == GearStatus.Obtained && isCurrentLevel);

			// The add button wins over the craft button, so both are never shown together.
			if (showCraftButton == true && _addGearButton.gameObject.activeSelf == false)
			{
				_craftGearButton.required = required;
				_craftGearButton.gameObject.SetActive(true);
			}
			else
			{
				_craftGearButton.gameObject.SetActive(false);
			}

			if (wrapper.craftable == true && _addGearButton.gameObject.activeSelf == false && wrapper.status != GearStatus.Equipped)
			{
				_gearTree.show(wrapper);
				localization.translate("craft", _titleText);
			}
			else
				localization.translate("equip", _titleText);					

			// Checks _gearTreeInstance first, because reading _gearTree would load the tree just
			// for this test.
			_noRequiredItemsButton.gameObject.SetActive(_gearTreeInstance != null && _gearTree.gameObject.activeSelf == true && _craftGearButton.gameObject.activeSelf == false && wrapper.status != GearStatus.Obtained);
		}

		void updateSuitableHeroes(GearWrapper wrapper)
		{
			var heroes = _gearModel.instance.suitableHeroes(wrapper);
			_heroesSuitableModel.replace(heroes);
			_heroesSuitableModel.refresh(false);
		}

		void onGearInventoryChanged()
		{
			if (_gearWrapper == null)
				return;
			
			var data = _gearWrapper.data;
			// Rewraps the same gear data for the same slot, so the count and status are redrawn
			// from the new inventory.
			var newWrapper = _gearModel.instance.wrapGear(data, _heroGearSlot, true);

			show(newWrapper);
		}

		static int compareLockedAndRarityAndFaction(GOHero data1, GOHero data2)
		{
			// false sorts before true, so heroes with a nonzero level come first, then rarity
			// ascending, then faction ascending.
			var res = (data1.Level == 0).CompareTo(data2.Level == 0);
			if (res != 0)
				return res;
			
			res = data1.Rarity.CompareTo(data2.Rarity);
			if (res != 0)
				return res;

			return data1.Faction.CompareTo(data2.Faction);
		}
	}

	public
	class GearWrapper
	{
		public GearWrapper(GearData data) : this(data.item_id, data.tier)
		{
			this.data = data;
		}

		/// <summary>
		/// int.Parse throws if the tier part of the inventory id is not numeric.
		/// </summary>
		public GearWrapper(string inventoryId)
		{
			id = Inventory.GeneralId(inventoryId);
			tier = int.Parse(Inventory.TierId(inventoryId));
			this.inventoryId = inventoryId;
		}

		public GearWrapper(string itemId, int tierId)
		{
			id = itemId;
			tier = tierId;
			// Inventory ids take the form "id:tier"; item "x" at tier 2 gives "x:2".
			inventoryId = string.Format("{0}:{1}", id, tier);
		}

		public readonly string			id;
		public readonly int				tier;
		public readonly string			inventoryId;
		public GearData					data;
		public GearTemplate				template;
		public RecompenseHelper			craftPrice;
		public float					heroCritChance;
		public int						slot;
		public GearStatus				status;
		public int						count;
		public int						required;

		public TierData templateTier
		{
			// template must be set before this is read; the template keys its tiers by the tier
			// number as a string.
			get { return template.tier[tier.ToString()]; }
		}

		public bool	craftable
		{
			get { return templateTier.craft != null; }
		}

		public override string ToString()
		{
			return string.Format("[GearWrapper: id={0}, slot={1}, status={2}]", id, slot, status);
		}
	}
}
