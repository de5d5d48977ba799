/*
 * Displays one hero's details: name, description, faction, five stats, active and passive
 * abilities, four gear slots, and buttons for upgrading, enhancing, fusing gear and skipping
 * recovery. show(PlayerHero, before) handles a hero the player owns: it fills prices and button
 * states, and when a previous state is given it animates the stat and gear changes. show(GOHero)
 * shows a hero without player data, so it hides every action button and the gear. Buttons move
 * between two containers: the first holds preview buttons, the second holds one or two pay
 * elements. A preview click builds a copy of the hero with one value raised and shows its stats as
 * a comparison. A successful payment calls the hero collection or gear model and then raises
 * onEnhance or onUpgrade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Common;
using Data.GameObjects;
using StringInject;
using Game.Battle;
using Game.Stat;
using GameGUI.Windows.Gear;
using GameGUI.Windows.HeroCollection;
using TMPro;
using Tooltip = GameGUI.Tooltip;

namespace GameGUI.Windows.HeroInfo
{
	public partial class HeroInfoWindow : GameplayWindow
	{
		/// <summary>
		/// Tag for the error logged when a gear slot has no matching data.
		/// </summary>
		private const string LogTag = "HeroInfoWindow";
		/// <summary>
		/// These names are the keys of _heroStats. addStat also attaches each one as the stat's
		/// popup data and appends it to the stat's GameObject name.
		/// </summary>
		public const string DamageName = "BaseDamage";
		public const string HealthName = "BaseMaxHealth";
		public const string CritName = "BaseCritChance";
		public const string InitiativeName = "BaseInitiative";
		public const string WeightName = "Weight";
		[SerializeField] private Button _enhanceLockedButton;
		[SerializeField] private Button _enhancePreviewButton;
		[SerializeField] private PayElement _enhancePayElement;
		[SerializeField] private PayElement _enhanceBattlePointsPayElement;
		[SerializeField] private PayElement _skipRecoverPayElement;
		[SerializeField] private Button _upgradePreviewButton;
		[SerializeField] private PayElement _upgradePayElement;
		[SerializeField] private Button _upgradeGearPreviewButton;
		[SerializeField] private PayElement _upgradeGearPayElement;
		[SerializeField] private GameObject _heroInfoGO;
		[SerializeField] private GameObject _descriptionGO;
		[SerializeField] private Text _description;
		[SerializeField] private Text _title;
		[SerializeField] private TextMeshProUGUI faction;
		[SerializeField] private HeroStat _heroWeight;
		[SerializeField] private HeroStat _statPrefab;
		[SerializeField] private HeroAbility _abilityPrefab;
		[SerializeField] private Transform _gearLayout;
		[SerializeField] private Sprite[] _statSprites;
		[SerializeField] private Text _enhanceText;
		[SerializeField] private Text _enhanceBattlePointsText;
		[SerializeField] private Text _enhancePreviewText;
		[SerializeField] private Text _enhanceNeedLevelText;
		[SerializeField] private Button _youtubeButton;
		/// <summary>
		/// Anchored Y applied to the YouTube button only when the hero is shown through
		/// show(GOHero).
		/// </summary>
		[SerializeField] private float _enemyYoutubeButtonPosY;
		[SerializeField] private GameObject _buttonsFirstContainer;
		[SerializeField] private GameObject _buttonsSecondContainer;

		private GearItem _gearItemPrefab;
		/// <summary>
		/// Filled by heroChangeable. A value of -1 lets the enhance preview offer the pay buttons;
		/// any other value is the hero level shown in the locked-button tooltip.
		/// </summary>
		private int _enhanceNeedHeroLevel;
		/// <summary>
		/// Collected once in Awake and used by Update to test whether a click landed inside the
		/// second button container.
		/// </summary>
		private List<BaseRaycaster> _raycasters;
		/// <summary>
		/// Repeating task that refreshes the skip-recovery price. It exists only while that price
		/// is non-null, so null means no task is scheduled.
		/// </summary>
		private ITimerTask _refreshSkipPriceTask;

		private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();
		private readonly LazyInjection<ITimer> _timer = new LazyInjection<ITimer>();
		private readonly LazyInjection<IGearModel> _gearModel = new LazyInjection<IGearModel>();
		private readonly LazyInjection<IScheduler> _scheduler = new LazyInjection<IScheduler>();
		private readonly LazyInjection<Data.ILocalization> _localization = new LazyInjection<Data.ILocalization>();
		private readonly LazyInjection<Game.IGOHeroFactory> _goHeroFactory = new LazyInjection<Game.IGOHeroFactory>();
		private readonly LazyInjection<Game.IHeroesLibrary> _heroesLibrary = new LazyInjection<Game.IHeroesLibrary>();
		private readonly LazyInjection<Platform.IResourceManager> _resouceManager = new LazyInjection<Platform.IResourceManager>();
		private readonly LazyInjection<Core.IEventDispatcher> _eventDispatcher = new LazyInjection<Core.IEventDispatcher>();
		private readonly LazyInjection<IHomeThreadHelper> _homeThreadHelper = new LazyInjection<IHomeThreadHelper>();
		private readonly LazyInjection<IHeroCollectionModel> _heroCollectionModel = new LazyInjection<IHeroCollectionModel>();
		private readonly LazyInjection<IBattleParameters> _battleParameters = new LazyInjection<IBattleParameters>();
		private readonly LazyInjection<Game.IPlayerState> _playerState = new LazyInjection<Game.IPlayerState>();

		/// <summary>
		/// Filled once in Awake. Dictionary.Add throws on a duplicate key, so addStat must be
		/// called only once per stat name.
		/// </summary>
		private readonly Dictionary<string, HeroStat> _heroStats = new Dictionary<string, HeroStat>();
		private readonly List<GearItem> _gearItems = new List<GearItem>();
		private PlayerHero _playerHero;
		private GOHero _goHero;
		private HeroAbility _activeAbility;
		private HeroAbility _passiveAbility;

		/// <summary>
		/// Set by the one_element_interactive_lock event. While it is true, Update ignores clicks
		/// outside the button container.
		/// </summary>
		private bool _isOnlyElementInteractive;
		private bool _isHeroUpgradable;
		private Transform _gearLayoutCopy;

		/// <summary>
		/// onEnhancePreview and onCloseButton are invoked without a null check, so they need a
		/// subscriber before any preview or close click; onUpgrade and onEnhance are checked.
		/// </summary>
		public event Action onUpgrade;
		public event Action onEnhance;
		public event Action<int> onEnhancePreview;
		public event Action onCloseButton;

		public override UIMode uiMode => UIMode.None;

		protected override bool _allowAnimation => false;

		protected override void Awake()
		{
			base.Awake();
			// Raycasters are gathered here only, so any created later are ignored by Update's
			// pointer test.
			_raycasters = Platform.SceneUtils.objectsOfType<BaseRaycaster>();
			_gearItemPrefab = GearItem.prefab();
			_activeAbility = GUIUtils.dupe(_abilityPrefab);
			_passiveAbility = GUIUtils.dupe(_abilityPrefab);

			// The title and the description panel both toggle the same pair of panels, so either
			// one switches back.
			_title.GetComponent<Button>().onClick.AddListener(toggleDescription);
			_descriptionGO.GetComponent<Button>().onClick.AddListener(toggleDescription);
			_gearModel.instance.onGearInventoryChanged += onGearInventoryChanged;

			// Removing existing listeners leaves onCloseButton as the only close handler.
			_closeButton.onClick.RemoveAllListeners();
			_closeButton.onClick.AddListener(() => { onCloseButton(); });

			_descriptionGO.gameObject.SetActive(false);
			// The stat prefab stays hidden as a template; addStat activates each copy.
			_statPrefab.gameObject.SetActive(false);
			// Weight reuses the serialized instance itself. The other four stats are prefab copies
			// with sprites 0 to 3, and only crit passes the extra true flag.
			addStat(_heroWeight, WeightName).init(GUIConstant.ColorAttention, GUIConstant.ColorInfo, GUIConstant.ColorAttention);
			addStat(GUIUtils.dupe(_statPrefab), DamageName).init(Color.white, GUIConstant.ColorInfo, Color.white, _statSprites[0]);
			addStat(GUIUtils.dupe(_statPrefab), HealthName).init(Color.white, GUIConstant.ColorInfo, Color.white, _statSprites[1]);
			addStat(GUIUtils.dupe(_statPrefab), CritName).init(Color.white, GUIConstant.ColorInfo, Color.white, _statSprites[2], true);
			addStat(GUIUtils.dupe(_statPrefab), InitiativeName).init(Color.white, GUIConstant.ColorInfo, Color.white, _statSprites[3]);

			_abilityPrefab.gameObject.SetActive(false);
			_descriptionGO.SetActive(false);

			_eventDispatcher.instance.addEventListener(Core.InternalEvents.one_element_interactive_lock, onlyElementInteractiveEvent);

			// Buttons and payments are wired after the stats exist, because the preview handlers
			// write compare values into _heroStats.
			initButtons();
			initPaying();
		}

		private void Update()
		{
			// Only one case resets the buttons: a left click that lands outside the open second
			// container while no single-element lock is active. The reset clears the comparison
			// and restores the first-stage buttons, or keeps the upgrade pay element for a locked,
			// upgradable hero.
			if (!_isOnlyElementInteractive)
			{
				if (_buttonsSecondContainer.gameObject.activeSelf)
				{
					if (Input.GetMouseButtonDown(0))
					{
						bool pointerOverUI = GUIUtils.isPointerOver(_raycasters, go => go.transform.IsChildOf(_buttonsSecondContainer.transform));
						if (!pointerOverUI)
						{
							showStatsDiff();

							if (_playerHero != null && _playerHero.isLocked() && _isHeroUpgradable)
							{
								showActiveButton(_upgradePayElement);
							}

							else
							{
								showPreviewButtons();
							}

							// Reports the hero's real enhancement so listeners drop the preview
							// value sent by a preview button.
							onEnhancePreview(_playerHero.enhancement);
						}
					}
				}
			}
		}

		protected override void OnDestroy()
		{
			// Undoes each subscription made in Awake and removes any pending skip-price task.
			_gearModel.instance.onGearInventoryChanged -= onGearInventoryChanged;
			_timer.instance.remove(_refreshSkipPriceTask);
			_eventDispatcher.instance.removeEventListener(Core.InternalEvents.one_element_interactive_lock, onlyElementInteractiveEvent);
			base.OnDestroy();
		}

		public void show(PlayerHero after, PlayerHero before = null)
		{
			// _playerHero is set before showInfo because loadHeroGear decides from it whether gear
			// is visible.
			_playerHero = after;
			updateButtons(_playerHero);
			// before only drives the change animations for stats and gear, so it is passed on as a
			// GOHero.
			showInfo(_playerHero.goHero, before == null ? null : before.goHero);

			changeYoutubeButton(_playerHero.goHero.HeroName, _playerHero.goHero.YoutubeId, false);

			_homeThreadHelper.instance.executeCoroutine(showCoroutine());
		}

		public void show(GOHero hero)
		{
			// A null _playerHero makes loadHeroGear hide the gear and makes any later skip-price
			// tick return at once.
			_playerHero = null;
			_buttonsFirstContainer.SetActive(false);
			_buttonsSecondContainer.SetActive(false);
			showInfo(hero);

			changeYoutubeButton(hero.HeroName, hero.YoutubeId, true);

			_homeThreadHelper.instance.executeCoroutine(showCoroutine());
		}

		public void toggleDescription()
		{
			// The description and the info panel are never active together.
			var show = !_descriptionGO.activeSelf;
			_descriptionGO.SetActive(show);
			_heroInfoGO.SetActive(!show);
			_eventDispatcher.instance.executeEvent(Core.InternalEvents.otherui_refreshed, string.Empty);
		}

		private IEnumerator showCoroutine()
		{
			// Waits one frame before the base show and TryReady run, after the content has been
			// filled.
			yield return null;
			base.show();
			TryReady();
		}

		private void showInfo(GOHero after, GOHero before = null)
		{
			// Kept so onGearInventoryChanged can reload gear for the same hero.
			_goHero = after;
			loadHeroInfo(after);
			showHeroStats(after, before);
			loadHeroAbilities(after);
			loadHeroGear(after, before);
		}

		private void updateButtons(PlayerHero hero)
		{
			_enhancePayElement.required = hero.goHero.EnhancePremiumPrice;
			_enhanceBattlePointsPayElement.required = hero.goHero.EnhanceBattlePointsPrice;
			_upgradePayElement.required = hero.goHero.UpgradePrice;
			_upgradeGearPayElement.required = hero.goHero.UpgradeGearPrice;
			// На шаге потратили плашка "Улучшить" - меняем текст на Открыть 
			localization.translate(
				hero.l == 0 ? (object)"unlock" : "upgrade",
				_upgradePayElement.buyText
			);
			bool heroUpgradable;
			bool enhanceable;
			bool skipRecoverable;
			_heroCollectionModel.instance.heroChangeable(hero,
				out heroUpgradable,
				out enhanceable,
				out _enhanceNeedHeroLevel,
				out skipRecoverable);
			_isHeroUpgradable = heroUpgradable;

			_upgradePreviewButton.gameObject.SetActive(hero.l != 0 && heroUpgradable);

			// Меняем текст в кружке кнопки Upgrade в зависимости - разлочен(появится кнопка) герой или нет
			_upgradePayElement.elementName.changeBase(hero.l == 0
				? "Unlock"
				: "Upgrade");
			 
			// The enhance preview appears when enhancement is possible now or a level requirement
			// is known, and only for a hero whose level is above 0.
			_enhancePreviewButton.gameObject.SetActive((enhanceable || _enhanceNeedHeroLevel > -1) && hero.level > 0);
			_skipRecoverPayElement.gameObject.SetActive(skipRecoverable);

			//Вывод нового значения заточки на кнопки и предпросмотр
			string EnhanceLevel = hero.getEnhanceLevelString(hero.enhanceLevel + 1);	// Просим значения НОВОГО порядка заточки (текущей(нового героя - на единицу больше)
			localization.translate(_enhanceText).format(EnhanceLevel); //Вывод на кнопку заточки за алмазы
			localization.translate(_enhanceBattlePointsText).format(EnhanceLevel); //Вывод на кнопку заточки за BP
			localization.translate(_enhancePreviewText).format(EnhanceLevel); //Вывод в предпросмотр

			refreshSkipRecoveryPrice();

			// A locked hero that can be upgraded goes straight to the upgrade pay element with no
			// preview step.
			if (hero.isLocked() && heroUpgradable)
			{
				showActiveButton(_upgradePayElement);
			}

			else
			{
				showPreviewButtons();
			}

			// Raised after the button states change; toggleDescription raises the same event.
			_eventDispatcher.instance.executeEvent(Core.InternalEvents.otherui_refreshed, string.Empty);
		}

		private void showActiveButton(Component activeButtonOne = null, Component activeButtonTwo = null)
		{
			// Each direct child of the second container is shown only if it is one of the two
			// passed components. A component that is not a direct child is never shown.
			foreach (Transform button in _buttonsSecondContainer.transform)
			{
				var shouldBeActive = ((activeButtonOne != null && button == activeButtonOne.transform) || (activeButtonTwo != null && button == activeButtonTwo.transform));
				button.gameObject.SetActive(shouldBeActive);
			}

			_buttonsFirstContainer.SetActive(false);
			_buttonsSecondContainer.SetActive(true);

			// Флаг shop_lock скрывает кнопку заточки
			if (_playerState.instance.state.getGlobalFlag(Game.Quest.GlobalFlags.shop_lock))
			{
				_enhancePayElement.gameObject.SetActive(false);
			}
		}

		private void showPreviewButtons()
		{
			_buttonsFirstContainer.SetActive(true);
			_buttonsSecondContainer.SetActive(false);
			// Stops the pulse started by the gear upgrade preview.
			_gearItems.executeForAll(item => item.stopPulse());
		}

		/// <summary>
		/// The parameter matches the timer callback signature and is not used.
		/// </summary>
		private void refreshSkipRecoveryPrice(ITimerTask dummy = null)
		{
			if (_playerHero == null)
			{
				return;
			}

			var price = _heroCollectionModel.instance.skipRecoverPrice(_playerHero);
			_skipRecoverPayElement.required = price;
			// A null price means skipping is free, so the repeating refresh stops and the label
			// changes.
			if (price == null)
			{
				_timer.instance.remove(_refreshSkipPriceTask);
				_refreshSkipPriceTask = null;
				localization.translate((object)"skip_free",_skipRecoverPayElement.buyText);
			}
			else
			{
				// The null check keeps repeated calls from scheduling a second task while one is
				// already running.
				if (_refreshSkipPriceTask == null)
				{
					_refreshSkipPriceTask = _timer.instance.create(1000, true, refreshSkipRecoveryPrice);
				}
				localization.translate((object)"skip", _skipRecoverPayElement.buyText);
			}
		}

		private void loadHeroInfo(GOHero goHero)
		{
			_description.text = _localization.instance.localizedOrKey(Data.LocPath.Hero.Description(goHero.HeroName));
			_title.text = _localization.instance.localizedOrKey(Data.LocPath.Hero.Name(goHero.HeroName));
			faction.text = _localization.instance.localizedOrKey(Data.LocPath.Hero.Faction(goHero.Faction));
			faction.color = GUIConstant.factionColor(goHero.Faction);
			// The faction label gets a HeroAbility component so it can carry the popup for the
			// hero's faction_damage_bonus ability.
			var factionModifier = Platform.SceneUtils.getOrAddComponent<HeroAbility>(faction.gameObject);
			var ability = goHero.HeroAbilities.Find(ability_ => ability_.AbilityName == "faction_damage_bonus");
			factionModifier.attachPopup(new object[] {ability, goHero});
		}

		private void changeYoutubeButton(string heroId, string heroYoutubeId, bool isEnemy)
		{
			if (isEnemy)
			{
				var rt = _youtubeButton.GetComponent<RectTransform>();
				var pos = rt.anchoredPosition;
				pos.y = _enemyYoutubeButtonPosY;
				rt.anchoredPosition = pos;
			}
			
			// Hidden when the id is null or empty. Listeners are replaced on every show, so a
			// click only uses the current hero's id.
			_youtubeButton.gameObject.SetActive(!string.IsNullOrEmpty(heroYoutubeId));
			_youtubeButton.onClick.RemoveAllListeners();
			_youtubeButton.onClick.AddListener(() => {
				var youtube = FindObjectOfType<Youtube>();
				// If no Youtube component is found, the click still sends the statistics event.
				if (youtube != null)
				{
					youtube.playYoutube(heroYoutubeId);
				}
				sendStatOnYoutube(heroId);
			});
		}

		private static string statIconPath(string statName) => GUIConstant.spritePathResources("StatIcons", statName);

		private static string abilityIconPath(string abilityName) => GUIConstant.spritePathResources("SpecialIcons", $"icon_{abilityName}");

		private void showHeroStats(GOHero after, GOHero before = null)
		{
			// Without a previous state, running stat animations stop and absolute values are shown
			// against the library maximums. With one, each stat animates from the old value to the
			// new.
			if (before == null)
			{
				foreach (var stat in _heroStats)
				{
					stat.Value.stopAnimation();
				}
			}

			showStatsDiff();
			if (before == null)
			{
				var maximum = _heroesLibrary.instance.maximumParams;
				_heroStats[WeightName].showStat(after.Weight);
				_heroStats[DamageName].showStat(after.BaseDamage, maximum.d);
				_heroStats[HealthName].showStat(after.BaseMaxHealth, maximum.hp);
				_heroStats[CritName].showStat(after.BaseCritChance, maximum.crit);
				_heroStats[InitiativeName].showStat(after.BaseInitiative, maximum.pr);
			}

			else
			{
				_heroStats[WeightName].showChange(before.Weight, after.Weight);
				_heroStats[DamageName].showChange(before.BaseDamage, after.BaseDamage);
				_heroStats[HealthName].showChange(before.BaseMaxHealth, after.BaseMaxHealth);
				_heroStats[CritName].showChange(before.BaseCritChance, after.BaseCritChance);
				_heroStats[InitiativeName].showChange(before.BaseInitiative, after.BaseInitiative);
			}
		}

		/// <summary>
		/// Takes the first active and the first passive ability in the hero's list.
		/// </summary>
		private void loadHeroAbilities(GOHero goHero)
		{
			var active = goHero.HeroAbilities.Find(a => a.AbilityType == AbilityType.Active);
			var passive = goHero.HeroAbilities.Find(a => a.AbilityType == AbilityType.Passive);
			refreshAbility(_activeAbility, active.AbilityName, new object[] {active, goHero}, AbilityType.Active);
			refreshAbility(_passiveAbility, passive.AbilityName, new object[] {passive, goHero}, AbilityType.Passive);
		}

		private void loadHeroGear(GOHero after, GOHero before = null)
		{
			// The gear fusing copy is disabled when there is no previous state or when the hero
			// changed.
			if (before == null || before.HeroName != after.HeroName)
			{
				Platform.SceneUtils.disableDestroy(_gearLayoutCopy);
			}

			if (_playerHero == null || _playerHero.isLocked())
			{
				_gearLayout.gameObject.SetActive(false);
				_upgradeGearPreviewButton.gameObject.SetActive(false);
				return;
			}

			// Slot items are created once. Later calls only update the existing items.
			if (_gearItems.Count == 0)
			{
				refreshGear();
			}

			// Animates only for the same hero whose gear level rose, for example from 2 to 3.
			bool animate = before != null && before.HeroName == after.HeroName && (before.GearLevel < after.GearLevel);
			if (animate)
			{
				showGearFusingCopy(after.GearLevel);
			}

			var gear = _gearModel.instance.wrapHeroGear(after);
			for (int i = 0; i < _gearItems.Count; i++)
			{
				// When there are more slots than gear entries, the extra slots are logged and left
				// as they were.
				if (gear.Count - 1 < i)
				{
					_log.instance.LogError(LogTag, "no data for gear slot " + i);
					continue;
				}

				GearItem gearItem = _gearItems[i];
				GearWrapper data = gear[i];
				// The lambda captures data declared inside the loop, so each slot opens the gear
				// window for its own item.
				gearItem.onClick = () => showGearWindow(data);
				gearItem.update(data);
				if (before != null)
				{
					// Эффект попадания шматки в слот
					if (wasAdded(before.Gear, after.Gear, data.id))
					{
						gearItem.play(GearItem.Animation.Added);
					}
				}
			}

			if (animate)
			{
				_gearLayout.GetComponentsInChildren<GearItem>().executeForAll(item => item.play(GearItem.Animation.Appeared));
			}

			// The gear upgrade preview appears only when the gear model says the current gear can
			// fuse at this gear level.
			var showUpgradeButton = _gearModel.instance.canFuse(after.GearLevel, gear);
			_upgradeGearPreviewButton.gameObject.SetActive(showUpgradeButton);
			_gearLayout.gameObject.SetActive(true);
		}

		private bool wasAdded(List<GearData> before, List<GearData> after, string itemId)
		{
			// An item counts as added when its equipped flag goes from 0 to 1 between the two gear
			// lists.
			if (before == null)
			{
				return false;
			}
			var oldItem = before.Find(item => item.item_id == itemId);
			var newItem = after.Find(item => item.item_id == itemId);
			return oldItem.equipped == 0 && newItem.equipped == 1;
		}

		private void showStatsDiff(GOHero compare = null)
		{
			// With no hero to compare, every stat hides its comparison; Update and showHeroStats
			// call it this way to clear.
			if (compare == null)
			{
				foreach (var stat in _heroStats)
				{
					stat.Value.hideCompare();
				}

				return;
			}

			_heroStats[WeightName].showCompare(compare.Weight);
			_heroStats[DamageName].showCompare(compare.BaseDamage);
			_heroStats[HealthName].showCompare(compare.BaseMaxHealth);
			_heroStats[CritName].showCompare(compare.BaseCritChance);
			_heroStats[InitiativeName].showCompare(compare.BaseInitiative);
		}

		private HeroStat addStat(HeroStat stat, string statName)
		{
			stat.hideCompare();
			stat.attachPopup(statName);
			// For example, a copy named "Stat(Clone)" becomes "Stat(Clone)_BaseDamage".
			stat.name = String.Format("{0}_{1}", stat.name, statName);
			stat.gameObject.SetActive(true);
			_heroStats.Add(statName, stat);
			return stat;
		}

		private void refreshGear()
		{
			Func<Transform, GearItem> dupe = (parent) =>
			{
				// Each new item is parented to its slot. The LifecycleWatcher on the slot is added
				// if missing and then disabled.
				var gear = GUIUtils.dupe(_gearItemPrefab);
				GUIUtils.defaults(gear, parent);
				gear.initAnimation();
				var watcher = Platform.SceneUtils.getOrAddComponent<Helpers.LifecycleWatcher>(parent.gameObject);
				watcher.enabled = false;
				return gear;
			};

			// Slots are children of _gearLayout named "1" to "4". A slot that already holds a
			// GearItem is skipped and not added to _gearItems.
			for (int i = 0; i < 4; i++)
			{
				var path = (i + 1).ToString();
				var slot = _gearLayout.Find(path);
				var item = slot.GetComponentInChildren<GearItem>();
				if (item == null) _gearItems.Add(dupe(slot));
			}
		}

		private void refreshAbility(HeroAbility ability, string abilityName, object data, AbilityType abilityType)
		{
			// The icon is looked up by the ability name with an "icon_" prefix under SpecialIcons.
			// The color comes from the ability type.
			var path = abilityIconPath(abilityName);
			var icon = _resouceManager.instance.getResource<Sprite>(path);
			ability.showAbility(icon, abilityName, abilityType == AbilityType.Active ? GUIConstant.settings.abilityColors.activeSpecialColor : GUIConstant.settings.abilityColors.passiveSpecialColor);
			ability.attachPopup(data);
			ability.name = $"Ability(Clone)_{abilityType}";
			ability.gameObject.SetActive(true);
		}

		private void initButtons()
		{
			_enhancePreviewButton.onClick.AddListener(() =>
			{
				// Works on a copy so the real hero stays unchanged. The factory builds stats from
				// the copy with enhancement raised by one.
				var tmpPlayerHero = _playerHero.copy();
				tmpPlayerHero.enhancement = tmpPlayerHero.enhancement + 1;
				showStatsDiff(_goHeroFactory.instance.getHero(tmpPlayerHero.id, tmpPlayerHero));
				onEnhancePreview(tmpPlayerHero.enhancement);

				// Кнопка заточки: если уровень героя подходит, то показываем кнопку заточки
				if (_enhanceNeedHeroLevel == -1)
				{
					showActiveButton(_enhancePayElement, _enhanceBattlePointsPayElement);
				}
				// если высокий уровень - показываем кнопку не активную, но при нажатии показывается информация о нужном уровне героя для заточки
				else
				{
					showActiveButton(_enhanceLockedButton);
				}
				TryReady();
			});

			_upgradePreviewButton.onClick.AddListener(() =>
			{
				var tmpPlayerHero = _playerHero.copy();
				// Previews the upgrade by raising l on a copy. Listeners still receive the
				// unchanged enhancement.
				tmpPlayerHero.l = tmpPlayerHero.l + 1;
				showStatsDiff(_goHeroFactory.instance.getHero(tmpPlayerHero.id, tmpPlayerHero));
				onEnhancePreview(tmpPlayerHero.enhancement);
				showActiveButton(_upgradePayElement);
				TryReady();
			});

			_enhanceLockedButton.onClick.AddListener(() =>
			{
				// The tooltip is filled with the next enhancement level string and the required
				// hero level.
				var settings = new Tooltip.Settings(_enhanceLockedButton.gameObject, "enhance_level_lock", null, _playerHero.getEnhanceLevelString(_playerHero.enhanceLevel + 1), _enhanceNeedHeroLevel.ToString());
				var tooltip = TheGame.ioc.getClass<IGUILoader>().loadPanel<Tooltip>(_enhanceLockedButton.transform);
				tooltip.show(settings);
			});

			_upgradeGearPreviewButton.onClick.AddListener(() =>
			{
				// Pulses every slot item to mark the gear that would fuse; showPreviewButtons
				// stops it.
				_gearItems.executeForAll(item => item.play(GearItem.Animation.Pulse));
				showActiveButton(_upgradeGearPayElement);
			});
		}

		private void initPaying()
		{
			// These callbacks run when a pay element's check succeeds. Enhancement can be paid in
			// premium currency or in battle points, and both paths raise onEnhance.
			_enhancePayElement.onClickedCheckSuccess = () =>
			{
				_heroCollectionModel.instance.enhance(_playerHero.id, Game.Auxiliary.Recompense.premium);
				if (onEnhance != null)
				{
					onEnhance();
				}
			};

			_enhanceBattlePointsPayElement.onClickedCheckSuccess = () =>
			{
				_heroCollectionModel.instance.enhance(_playerHero.id, Game.Auxiliary.Recompense.battle_points);
				if (onEnhance != null)
				{
					onEnhance();
				}
			};

			_skipRecoverPayElement.onClickedCheckSuccess = () =>
			{
				_heroCollectionModel.instance.skipRecover(_playerHero.id);
			};

			_upgradePayElement.onClickedCheckSuccess = () =>
			{
				_heroCollectionModel.instance.upgrade(_playerHero.id);
				if (onUpgrade != null)
				{
					onUpgrade();
				}
			};

			_upgradeGearPayElement.onClickedCheckSuccess = () => { _gearModel.instance.heroFuse(_playerHero.id); };
		}

		private void showGearWindow(GearWrapper data)
		{
			// The gear window receives the player hero before the chosen item.
			var window = guiManager.instance.loadWindow<GearWindow>();
			window.init(_playerHero);
			window.show(data);
		}

		private void onGearInventoryChanged()
		{
			// Reloads with no previous state, so no added or fusing animations play.
			loadHeroGear(_goHero, null);
		}

		private void onlyElementInteractiveEvent(object value)
		{
			// The event value must be a bool; any other type makes the cast throw.
			_isOnlyElementInteractive = (bool)value;
		}

		private void sendStatOnYoutube(string heroId)
		{
			// Sends a client UI event with reason "youtube" and the hero id, in the account field
			// group.
			var stat = new StatEvent(StatEventType.client_ui, new List<EventField>());
			stat.customFields.Add(new EventField("reason", EventFieldType.td16, "youtube"));
			stat.customFields.Add(new EventField("hero", EventFieldType.td16, heroId));
			TheGame.ioc.getClass<IStat>().sendEvent(stat, StatFieldsName.FieldGroups.account);
		}
	}
}
