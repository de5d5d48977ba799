/*
 * Builds and runs the pre-battle screen: the chosen team (at most three heroes), the enemy lineup,
 * a carousel of owned heroes filtered by an Effective/Recovering tab, start and autobattle
 * buttons, difficulty or boss display, a battle modifier, side buffs and an optional countdown.
 * Awake wires the list callbacks, the tab panel and the buttons; setModels must then be called
 * exactly once to attach the team, inventory and enemy models. The carousel is built only after a
 * tab has been selected, and it is rebuilt on each inventory refresh. User actions are only
 * reported through onHeroesSwap, onHeroRemove, onAttack and onOpenTactics. Holding a portrait
 * compares faction abilities and drives each portrait's hate animator, phase-locked to one hidden
 * reference animator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Data;
using Data.GameObjects;
using Game;
using Game.Auxiliary;
using Game.Battle;
using Game.Battle.Modification;
using Game.Quest;
using Game.Requirements;
using GameGUI;
using GameGUI.Animations;
using GameGUI.Carousel;
using GameGUI.ListView;
using GameGUI.Notification;
using GameGUI.Other;
using GameGUI.Widgets;
using GameGUI.Windows;
using GameGUI.Windows.TechTree;
using Core;
using Platform;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace GameGUI.Windows
{
    /// <summary>
    /// Also acts as the carousel's item factory through Create, so every carousel portrait gets
    /// this window's click, hold and highlight callbacks.
    /// </summary>
    public class BattlePrepareWindow : GUIDialog,
        IItemClickedListener, IItemHeldListener,
        IItemDoubleClickedListener, IBattlePrepareView,
        ICarouselFactory<PlayerHero>
    {
        /// <summary>
        /// Tag passed with every message this window writes to the injected log.
        /// </summary>
        private const string LogTag = "BattlePrepareWindow";
        /// <summary>
        /// Resources folder whose sprites are matched by name against modifier identifiers in
        /// setModifier.
        /// </summary>
        private const string ModifierIconsPath = "GUI/Sprites/icon_modifiers";
        /// <summary>
        /// Name of the child Image created by checkAddHateAnimator; toggleHateHighlight finds the
        /// overlay again by this name.
        /// </summary>
        private const string HateImage = "Hate";
        /// <summary>
        /// Used both as the idle pulse speed of the hate animators and as the base duration of the
        /// shrink tween when a team portrait is removed.
        /// </summary>
        private const float SlowHateSpeed = 0.3f;

        /// <summary>
        /// Result of getHateStatus for one hero/enemy pair, or the combined result over all
        /// enemies; Both only comes from combining, when the enemies produce two different
        /// non-neutral results.
        /// </summary>
        private enum HateStatus
        {
            Hates,
            HatedBy,
            Neutral,
            Both
        }

        public enum Tabs
        {
            Effective,
            Recovering
        }

        [SerializeField] private ItemsListView _teamList;
        [SerializeField] private ItemsListView _enemiesList;
        [SerializeField] private Button _tacticsButton;
        [SerializeField] private PayElement _startBattleButton;
        [SerializeField] private PayElement _startAutoBattleButton;
        [SerializeField] private PayElement _startAutoBattleButtonLocked;
        [SerializeField] private Button _startAutoBattleButtonDebug;
        [SerializeField] private GameObject _weightContainer;
        [SerializeField] private Text _teamWeightName;
        [SerializeField] private Text _teamWeight;
        [SerializeField] private Button _weightButton;
        [SerializeField] private GameObject _bossWeightContainer;
        [SerializeField] private Text _bossName;
        [SerializeField] private Image _selected;
        [SerializeField] private RuntimeAnimatorController _hateAnimator;
        [SerializeField] private Sprite _hatesSprite;
        [SerializeField] private Sprite _hatedSprite;
        [SerializeField] private Sprite _bothSprite;
        [SerializeField] private GameObject _modifierObj;
        [SerializeField] private Image _modifierIcon;
        [SerializeField] private Text _timerText;
        [SerializeField] private Image _buffImage;
        [SerializeField] private RectTransform _playerBuffs;
        [SerializeField] private RectTransform _enemyBuffs;

        /// <summary>
        /// Effective/Recovering switch; its onSelected handler filters the inventory and also
        /// unlocks carousel building.
        /// </summary>
        private TabPanel<Tabs> _tabPanel;

        [SerializeField] private BattlePrepareCarouselHeroPortrait _heroPortraitPrefab;
        [SerializeField] private CarouselVerticalScroller _scrollRect;

        /// <summary>
        /// Services resolved lazily, so nothing is looked up until the first .instance access.
        /// </summary>
        private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
        private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();
        private readonly LazyInjection<IScheduler> _scheduler = new LazyInjection<IScheduler>();
        private readonly LazyInjection<IGUIManager> _guiManager = new LazyInjection<IGUIManager>();
        private readonly LazyInjection<IGUILoader> _guiLoader = new LazyInjection<IGUILoader>();
        private readonly LazyInjection<IGUIAnimation> _guiAnimation = new LazyInjection<IGUIAnimation>();
        private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();
        private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

        /// <summary>
        /// Every portrait the carousel has created through Create; destroyed and cleared when the
        /// carousel is rebuilt, and walked by the inventory highlight methods.
        /// </summary>
        private readonly List<BattlePrepareCarouselHeroPortrait> _inventoryItems =
            new List<BattlePrepareCarouselHeroPortrait>();

        /// <summary>
        /// Pending scheduled end-of-tween task per team portrait, so a new add/remove animation on
        /// the same object can cancel the old one first.
        /// </summary>
        private readonly Dictionary<GameObject, ISchedulerTask> _animationTasks =
            new Dictionary<GameObject, ISchedulerTask>();

        private Carousel<PlayerHero> _carousel;
        /// <summary>
        /// Stays false until the first tab selection; updateScrollContent does nothing while it is
        /// false.
        /// </summary>
        private bool _tabSelected;

        public Tabs currentTab
        {
            set { _tabPanel.currentTab = value; }
        }

        /// <summary>
        /// Cache behind _modifierSprites; Resources.LoadAll runs on the first read only, and an
        /// empty result is cached as well because only null triggers the load.
        /// </summary>
        private Sprite[] __modifierSprites;

        private Sprite[] _modifierSprites
        {
            get
            {
                if (__modifierSprites == null)
                {
                    __modifierSprites = Resources.LoadAll<Sprite>(ModifierIconsPath);
                }

                return __modifierSprites;
            }
        }

        /// <summary>
        /// Team portrait currently under a hold gesture, so the remove animation can cancel its
        /// highlight before destroying it.
        /// </summary>
        private GameObject _portraitHeld;
        public bool tacticsButtonVisibility
        {
            get { return _tacticsButton.gameObject.activeSelf; }
            set { _tacticsButton.gameObject.SetActive(value); }
        }

        public bool battleButtonVisibility
        {
            get { return _startBattleButton.gameObject.activeSelf; }
            set { _startBattleButton.gameObject.SetActive(value); }
        }

        private HeroPortraitStamina _portraitStaminaPrefab;

        public RecompenseHelper battlePrice
        {
            get { return _startBattleButton.required; }
            set { _startBattleButton.required = value; }
        }

        public RecompenseHelper autobattlePrice
        {
            get { return _startAutoBattleButton.required; }
            set { _startAutoBattleButton.required = value; }
        }

        public bool isAutoBattle { get; set; }
        public bool isAutoBattleDebug { get; set; }

        /// <summary>
        /// Replaces any existing upgrade notification on a portrait with a fresh one for the hero's
        /// id; when the widget appears, its background and text become extra target graphics of the
        /// portrait's ButtonExtended so they follow its press states.
        /// </summary>
        private void addUpgradeNotification(object data, GameObject go)
        {
            SceneUtils.removeComponent<Notifiable>(go, true);
            var notificationWidget = go.transform.GetComponentInChildren<NotificationWidget>();
            if (notificationWidget != null)
            {
                Destroy(notificationWidget.gameObject);
            }
            var notifiableGO = NotificationUtils.notifyAboutMe(go, ((PlayerHero) data).id,
                NotificationType.HeroUpgrade);
            notifiableGO.onWidgetCreated += (widget) =>
            {
                var buttonExtended = go.GetComponent<ButtonExtended>();
                buttonExtended.addTargetGraphic(widget.bkg);
                buttonExtended.addTargetGraphic(widget.text);
            };
        }

        /// <summary>
        /// Animator parameter hashes, computed once so SetBool/SetFloat need no string lookup on
        /// each highlight change.
        /// </summary>
        private readonly int HatesParameter = Animator.StringToHash("Hates");
        private readonly int HatedParameter = Animator.StringToHash("Hated");
        private readonly int SpeedParameter = Animator.StringToHash("Speed");

        /// <summary>
        /// Adds the hate overlay to a portrait only once, detected by the child name. The overlay
        /// is created inactive, placed as first sibling so it draws behind the other children, and
        /// stretched to the parent. The portrait's own Animator is enabled and given the hate
        /// controller.
        /// </summary>
        private void checkAddHateAnimator(GameObject go)
        {
            var existing = go.findChild<Image>(HateImage, false);
            if (existing != null)
            {
                return;
            }

            var hateImageHolder = new GameObject(HateImage, typeof (Image));
            hateImageHolder.gameObject.SetActive(false);
            hateImageHolder.transform.SetParent(go.transform);
            hateImageHolder.transform.SetSiblingIndex(0);

            var image = hateImageHolder.GetComponent<Image>();
            image.type = Image.Type.Sliced;
            hateImageHolder.GetComponent<UnityEngine.RectTransform>().fillParent();

            var animator = go.GetComponent<UnityEngine.Animator>();
            animator.enabled = true;
            animator.runtimeAnimatorController = _hateAnimator;
        }

        /// <summary>
        /// Readiness is deferred to a coroutine so that content is built only after layout and once
        /// the window is really active.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            StartCoroutine(WaitCoroutine());
        }

        /// <summary>
        /// Waits one frame end, then polls each frame while the window is inactive in the
        /// hierarchy. Afterwards it builds the carousel (a no-op if no tab is selected yet) and
        /// calls TryReady, which the tab handler also calls.
        /// </summary>
        private IEnumerator WaitCoroutine()
        {
            yield return new WaitForEndOfFrame();
            while (!gameObject.activeInHierarchy)
            {
                yield return null;
            }

            updateScrollContent();

            TryReady();
        }

        protected override void Awake()
        {
            base.Awake();
            // The reference animator must exist before any portrait highlight syncs to it.
            createSyncHateAnimator();

            _portraitStaminaPrefab = HeroPortraitStamina.prefab();

            // The tutorial flag is read once here. It decides whether the close button is shown
            // and whether team and enemy portraits are interactable.
            var tutorialFinished = TheGame.ioc.getClass<IPlayerState>().state.getGlobalFlag(
                GlobalFlags.tutorial_finished);

            _closeButton.gameObject.SetActive(tutorialFinished);

            Func<GameObject, HeroPortrait> getPortrait = (go) => { return go.GetComponent<HeroPortrait>(); };

            // For each team slot, the stamina widget is created only when the portrait has none,
            // so reused portraits keep theirs. Its initial update syncs its blink with the other
            // team staminas. Its hate idle state is applied once the portrait animator reports
            // ready.
            _teamList.onSetData += (data, go) =>
            {
                var portrait = getPortrait(go);
                if (portrait.stamina == null)
                {
                    portrait.stamina = _portraitStaminaPrefab.dupe();
                }

                portrait.stamina
                    .init(go.GetComponent<HeroPortrait>(), true)
                    .onAfterInitialUpdate += syncStaminaAnimator;

                portrait.interactable = tutorialFinished;
                portrait.initFromCast(data, HeroPortrait.HeroPortraitSize.MediumSmall);
                addUpgradeNotification(data, go);
                checkAddHateAnimator(go);
                portrait.animator.onReady(() => { enemiesHatedHighlightIdle(portrait); });
            };

            // Entry animation: the portrait starts at zero scale with its animator off and grows
            // back with an overshoot ease. A scheduled task, with the seconds converted to whole
            // milliseconds, forces full scale and re-enables the animator when the tween ends. Any
            // earlier task for the same object is cancelled first, so the Add below finds no
            // existing key.
            _teamList.onAdded += (item) =>
            {
                var portrait = item.GetComponent<HeroPortrait>();
                portrait.animator.enabled = false;
                portrait.transform.localScale = Vector3.zero;

                clearCurrentAnimation(item);
                var time = GUIConstant.animationDuration(0.4f);
                var animationTask = _scheduler.instance.schedule((int) (time*1000), (x) =>
                {
                    portrait.transform.localScale = Vector3.one;
                    portrait.animator.enabled = true;
                });
                _animationTasks.Add(item, animationTask);

                iTween.ScaleTo(item, iTween.Hash("scale", Vector3.one,
                    "time", time, "easeType", iTween.EaseType.easeOutBack, "ignoreTimeScale", true));
            };
            // Exit animation: the button and animator are disabled so the shrinking portrait can't
            // be used. After the tween, a hold still open on it is cancelled with a PlayerHero
            // payload, which clears the enemy highlights, and then the object is disabled and
            // destroyed.
            _teamList.onRemoving += (item) =>
            {
                item.GetComponent<UnityEngine.UI.Button>().enabled = false;
                item.GetComponent<Animator>().enabled = false;

                clearCurrentAnimation(item);
                var time = GUIConstant.animationDuration(SlowHateSpeed);

                var animationTask = _scheduler.instance.schedule((int) (time*1000), (x) =>
                {
                    if (_portraitHeld == item)
                    {
                        onItemHeldCancel(item, new PlayerHero(), _teamList);
                    }
                    SceneUtils.disableDestroy(ref item);
                });
                _animationTasks.Add(item, animationTask);

                iTween.ScaleTo(item, iTween.Hash("scale", new Vector3(0.1f, 0.1f, 0.1f),
                    "time", time, "ignoreTimeScale", true
                    ));
            };

            // Enemy portraits get no stamina or upgrade notification, only the tutorial-gated
            // interactability and the hate overlay.
            _enemiesList.onSetData += (data, go) =>
            {
                var portrait = getPortrait(go);
                portrait.interactable = tutorialFinished;
                portrait.initFromCast(data, HeroPortrait.HeroPortraitSize.MediumSmall);
                checkAddHateAnimator(go);
            };

            _startBattleButton.onClickedCheckSuccess += () =>
            {
                isAutoBattle = false;
                onAttack();
            };

            _tacticsButton.onClick.AddListener(() => { if (onOpenTactics != null) onOpenTactics(); });

            // The predicate tells the tab panel whether a tab has any hero in the inventory:
            // effective heroes for Effective, all others for Recovering.
            _tabPanel = TabPanel.createAfterDivider(gameObject).init<Tabs>((tab) =>
                _inventory.has((hero) => tab == Tabs.Effective ? hero.isEffective() : !hero.isEffective()));

            // Selecting a tab filters the inventory to the matching heroes and refreshes it, which
            // fires onRefresh and so rebuilds or updates the carousel. It then marks a tab as
            // chosen and retries readiness.
            _tabPanel.onSelected += (tab) =>
            {
                if (tab == Tabs.Effective)
                {
                    _inventory.filter(PlayerHeroExtension.isEffective);
                }
                else
                {
                    _inventory.filter((hero) => !hero.isEffective());
                }

                _inventory.refresh();

                _tabSelected = true;
                TryReady();
            };

            _startAutoBattleButton.onClickedCheckSuccess += () =>
            {
                isAutoBattle = true;
                onAttack();
            };
            // Empty success handler; this locked button's only behaviour is the click tooltip
            // registered below.
            _startAutoBattleButtonLocked.onClickedCheckSuccess += () => { };

            // Finds the first quest key containing the autobattle-enabled name and reads its
            // required level for the lock tooltip; the level stays 0 if no key matches.
            _startAutoBattleButtonLocked.button.onClick.AddListener(() =>
            {
                var autoBattleLevel = 0;
                var library = TheGame.ioc.getClass<IQuestLibrary>();
                foreach (var key in library.keys)
                {
                    if (key.Contains("quest_autobattle_pve_enabled"))
                    {
                        var autobattleReq = library.itemById(key);
                        autoBattleLevel = RequirementsHelper.level(autobattleReq.reqs);
                        break;
                    }

                }

                var settings = new Tooltip.Settings(_startAutoBattleButtonLocked.button.gameObject,
                    "auto_attack_lock", null, autoBattleLevel);
                _log.instance.LogFormat(LogTag, "Auto attack unlocked at {0}", autoBattleLevel);
                var tooltip = TheGame.ioc.getClass<IGUILoader>().loadPanel<Tooltip>(_startAutoBattleButtonLocked.transform);
                tooltip.show(settings);
            });

            _startAutoBattleButtonDebug.onClick.AddListener(() =>
            {
                isAutoBattleDebug = true;
                onAttack();
            });

            // Both autobattle variants start hidden; setAutoBattleButton shows one of them.
            _startAutoBattleButton.gameObject.SetActive(false);
            _startAutoBattleButtonLocked.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            enemiesHatedHighlightIdle();
        }

        /// <summary>
        /// Each new carousel portrait is bound to the team model, so it can judge its own selection
        /// state, and to this window's handlers. It is also recorded so it can be destroyed on
        /// rebuild.
        /// </summary>
        public ICarouselItem<PlayerHero> Create(RectTransform parent)
        {
            var item = _heroPortraitPrefab.gameObject.InstantiateInParent<BattlePrepareCarouselHeroPortrait>(parent);
            item.SetEnvironment(
                _teamList.viewModel as ItemsListViewModel<PlayerHero>,
                onInventoryItemClicked,
                onInventoryItemDoubleClicked,
                onItemHeldHandler,
                onItemHeldCancelHandler,
                addUpgradeNotification,
                checkAddHateAnimator,
                enemiesHatedHighlightIdle);

            _inventoryItems.Add(item);

            return item;
        }


        ItemsListViewEventModel<PlayerHero> _inventory;
        private List<PlayerHero> _prevInventoryList;

        /// <summary>
        /// Only the first call takes effect; a second call is detected by the team list already
        /// having a model, and is logged and ignored. Inventory refreshes update both the tab panel
        /// and the carousel, and the Effective tab is set as the starting tab.
        /// </summary>
        public void setModels(ItemsListViewEventModel<PlayerHero> team,
            ItemsListViewEventModel<PlayerHero> inventory,
            ItemsListViewModel<GOHero> enemies)
        {
            if (_teamList.viewModel != null)
            {
                _log.instance.LogError(LogTag, "already set up");
                return;
            }

            inventory.onRefresh += _tabPanel.refresh;

            _teamList.viewModel = team;
            _inventory = inventory;
            _inventory.onRefresh += updateScrollContent;
            _enemiesList.viewModel = enemies;

            _tabPanel.currentTab = Tabs.Effective;
        }

        /// <summary>
        /// If there is no previous list or the hero count changed, every carousel portrait is
        /// destroyed and a new carousel is built from the current list. With an equal count, each
        /// old entry is swapped for the entry at the same index, e.g. three heroes before and after
        /// means three ReplaceData calls and no new portraits.
        /// </summary>
        private void updateScrollContent()
        {
            if (!_tabSelected)
                return;
            // initialize or reinitialize content
            if (_prevInventoryList == null || _prevInventoryList.Count != _inventory.current.Count)
            {
                foreach (var item in _inventoryItems)
                {
                    Destroy(item.gameObject);
                }

                _inventoryItems.Clear();

                _carousel = new Carousel<PlayerHero>(_scrollRect, this);
                _carousel.ResetScroller();
                _carousel.Init(_inventory.current);
            }
            else
            {
                for (var i = 0; i < _prevInventoryList.Count; ++i)
                {
                    _carousel.ReplaceData(_prevInventoryList[i], _inventory.current[i]);
                }
            }

            _prevInventoryList = _inventory.current;
        }

        public void hideAutoButton()
        {
            _startAutoBattleButton.gameObject.SetActive(false);
            _startAutoBattleButtonLocked.gameObject.SetActive(false);
        }

        /// <summary>
        /// Remembers which autobattle variant setAutoBattleButton showed, so lockMe and unlockMe
        /// toggle the same one.
        /// </summary>
        private bool _isAutoBattleActive;

        /// <summary>
        /// The price is stored even when the locked variant is shown; this only turns a button on
        /// and never hides the other variant.
        /// </summary>
        public void setAutoBattleButton(RecompenseHelper price, bool isActive)
        {
            _startAutoBattleButton.required = price;
            if (isActive)
            {
                _startAutoBattleButton.gameObject.SetActive(true);
            }
            else
            {
                _startAutoBattleButtonLocked.gameObject.SetActive(true);
            }
            _isAutoBattleActive = isActive;
        }

        /// <summary>
        /// Set by setBossDifficulty; from then on setDifficulty is ignored.
        /// </summary>
        private bool _isSetBossWeight;

        /// <summary>
        /// The team weight counts from the number currently shown, which must parse as an integer,
        /// to the new value; instant uses zero duration. The label and both colours come from the
        /// difficulty, the colour table indexed by the enum's integer value. Old weight-button
        /// listeners are removed first, so repeated calls leave a single tooltip handler.
        /// </summary>
        public void setDifficulty(BattleDifficulty difficulty, int teamWeight, bool instant)
        {
            if (_isSetBossWeight)
            {
                return;
            }

            _guiAnimation.instance.changeNumber(new NumberAdditionSettings
            {
                target = _teamWeight.gameObject,
                from = int.Parse(_teamWeight.text),
                to = teamWeight,
                time = instant ? 0 : 0.5f,
                onChange = (value) => { _teamWeight.text = Common.Utils.roundFloat(value).ToString(); }
            });

            _teamWeightName.text = _localization.instance
                .localizedOrKey(string.Format("difficulty/{0}", difficulty.ToString().ToLower()));
            _teamWeightName.color = GUIConstant.DifficultyColors[(int) difficulty];
            _teamWeight.color = GUIConstant.DifficultyColors[(int) difficulty];

            var anchor = _weightButton.transform.findChildRecursive("TooltipAnchor");
            var tooltipSettings = new Tooltip.Settings(anchor.gameObject, 
                "battle_difficulty", difficulty.ToString().ToLower());
            _weightButton.onClick.RemoveAllListeners();
            _weightButton.onClick.AddListener(() =>
            {
                var tooltip = guiLoader.instance.loadPanel<Tooltip>(anchor);
                tooltip.show(tooltipSettings);
            });
        }

        /// <summary>
        /// Hides the weight display for good, shows the localized boss title, and blocks later
        /// setDifficulty calls.
        /// </summary>
        public void setBossDifficulty(string bossName)
        {
            _weightContainer.SetActive(false);
            _bossWeightContainer.SetActive(true);
            _bossName.text = _localization.instance
                .localizedOrKey(string.Format("dialog/boss/title/{0}", bossName));
            _isSetBossWeight = true;
        }

        public void setBattlePrice(RecompenseHelper recompense)
        {
            _startBattleButton.required = recompense;
        }

        /// <summary>
        /// An empty or null name hides the modifier element. Otherwise the icon is matched by
        /// sprite name, keeping the current sprite if none matches, and a click listener is added
        /// on every call. On click, a modification library is created and updated, and the
        /// description placeholders are filled from the modifier: dodge and range values are scaled
        /// to percent, e.g. 0.15 becomes "15%".
        /// </summary>
        public void setModifier(string modificationName)
        {
            if (!string.IsNullOrEmpty(modificationName))
            {
                var sprite = Common.Utils.find(_modifierSprites, x => x.name == modificationName);
                if (sprite != null)
                {
                    _modifierIcon.sprite = sprite;
                }

                var modifierBtn = _modifierObj.GetComponent<UnityEngine.UI.Button>();

                modifierBtn.onClick.AddListener(() =>
                {
                    var tooltip = _guiLoader.instance.loadPanel<Tooltip>(_modifierIcon.transform);
                    var localName = _localization.instance
                        .localizedOrKey(string.Format("modification/{0}/name", modificationName));
                    var localDesc = _localization.instance
                        .localizedOrKey(string.Format("modification/{0}/description", modificationName));
                    ModificationLibrary modificationLibrary = TheGame.ioc.instantiateWithDependencies<ModificationLibrary>();
                    modificationLibrary.update();
                    ModificationData mod = modificationLibrary.itemById(modificationName);
                    localDesc = localDesc.Replace("{initiative_mod}", mod.initiative_mod.ToString());
                    localDesc = localDesc.Replace("{poison_dmg}", mod.poison_dmg.ToString());
                    localDesc = localDesc.Replace("{dodge_mod}", string.Format("{0}%", mod.dodge_mod * 100));
                    localDesc = localDesc.Replace("{range_attack_mod}",
                        string.Format("{0}%", mod.range_attack_mod * 100));
                    var settings = new Tooltip.Settings
                    {
                        title = localName,
                        description = localDesc,
                        appendToGO = _modifierObj
                    };

                    tooltip.show(settings);
                });
            }
            else
            {
                _modifierObj.SetActive(false);
            }
        }

        public event Action<string, string> onHeroesSwap;
        public event Action<string> onHeroRemove;
        public event Action onAttack;
        public event Action onOpenTactics;

        /// <summary>
        /// Carousel click: a hero already on the team is removed. Otherwise, in the Recovering tab
        /// nothing happens; with fewer than three team members the hero is added via onHeroesSwap
        /// with an empty first id; with a full team the team list shakes. The interaction event
        /// fires in the remove, add and shake cases only.
        /// </summary>
        private void onInventoryItemClicked(object itemData)
        {
            PlayerHero playerHero = itemData as PlayerHero;
            if (playerHero == null)
            {
                return;
            }
            if (isHeroSelected((PlayerHero) itemData))
            {
                removeHero(playerHero.id);
            }
            else
            {
                if (_tabPanel.currentTab == Tabs.Recovering)
                {
                    return;
                }
                if (_teamList.viewModel.currentList.Count < 3)
                {
                    onHeroesSwap(string.Empty, playerHero.id);
                }
                else
                {
                    iTween.ShakePosition(_teamList.gameObject,
                        iTween.Hash("time", 0.5f, "x", 15f, "islocal", true, "ignoretimescale", true)
                    );
                }
            }
            _eventDispatcher.instance.executeEvent(
                "hero_portrait_interact",
                ItemsListView.ClickType.Click);
        }

        /// <summary>
        /// Team list click: removes the hero, reports the interaction, and updates the matching
        /// carousel portrait, found by reference equality of its data, to the new selection state.
        /// </summary>
        public void onItemClicked(GameObject itemGameObject, object itemData, ItemsListView handlerListView)
        {
            PlayerHero playerHeroData = (itemData as PlayerHero);

            if (playerHeroData == null)
            {
                return;
            }

            removeHero(playerHeroData.id);
            _eventDispatcher.instance.executeEvent("hero_portrait_interact",
                ItemsListView.ClickType.Click);

            var inventorypPortrait = _inventoryItems.Find(x => x.Data == (itemData as PlayerHero));
            if (inventorypPortrait != null)
            {
                inventorypPortrait.setHeroSelected();
            }
        }

        /// <summary>
        /// Any removal also switches back to the Effective tab.
        /// </summary>
        private void removeHero(string heroId)
        {
            if (onHeroRemove != null)
                onHeroRemove(heroId);
            _tabPanel.currentTab = Tabs.Effective;
        }

        private void onInventoryItemDoubleClicked(object itemData)
        {
            handleDoubleClick(itemData, _inventory.currentList);
        }

        public void onItemDoubleClicked(GameObject itemGameObject, object itemData, ItemsListView handlerListView)
        {
            handleDoubleClick(itemData, handlerListView.viewModel.currentList);
        }

        /// <summary>
        /// Hero info opens only after the tutorial; the whole list is passed along with the clicked
        /// item.
        /// </summary>
        private void handleDoubleClick(object itemData, IList itemsList)
        {
            var tutorialFinished = TheGame.ioc.getClass<IPlayerState>().state.getGlobalFlag(
                GlobalFlags.tutorial_finished);

            if (tutorialFinished)
            {
                HeroInfoScreen.onHeroInfo(itemsList, itemData);
            }
        }


        public void onItemHeld(GameObject itemGameObject, object itemData, ItemsListView handlerListView)
        {
            onItemHeldHandler(itemGameObject, itemData);
        }

        /// <summary>
        /// Holding one of the player's heroes highlights the enemies against it. Holding an enemy
        /// highlights both the carousel heroes and the team against that enemy. Anything else is
        /// only logged.
        /// </summary>
        public void onItemHeldHandler(GameObject itemGameObject, object itemData)
        {
            _portraitHeld = itemGameObject;
            if (itemData is PlayerHero)
            {
                enemiesHatedHighlight(((PlayerHero) itemData).goHero, _enemiesList);
                _eventDispatcher.instance.executeEvent(
                    "hero_portrait_interact",
                    ItemsListView.ClickType.Hold);
            }
            else if (itemData is GOHero)
            {
                enemiesHatedInventoryHighlight(itemData as GOHero);
                enemiesHatedHighlight((GOHero) itemData, _teamList);
                _eventDispatcher.instance.executeEvent(
                    "hero_portrait_interact",
                    ItemsListView.ClickType.Hold);
            }
            else
            {
                Debug.LogError("unknown hero type");
            }
        }

        public void onItemHeldCancel(GameObject itemGameObject, object itemData, ItemsListView handlerListView)
        {
            onItemHeldCancelHandler(itemGameObject, itemData);
        }

        /// <summary>
        /// Mirrors onItemHeldHandler with a null hero, which makes every status Neutral and hides
        /// the overlays, then restores the combined idle state on team and carousel portraits.
        /// </summary>
        public void onItemHeldCancelHandler(GameObject itemGameObject, object itemData)
        {
            if (itemData is PlayerHero)
            {
                enemiesHatedHighlight(null, _enemiesList);
            }
            else if (itemData is GOHero)
            {
                enemiesHatedInventoryHighlight(null);
                enemiesHatedHighlight(null, _teamList);
            }
            else
            {
                Debug.LogError("unknown hero type");
            }

            enemiesHatedHighlightIdle();
        }

        /// <summary>
        /// The parameterless close always forces, and the forced close always passes true as the
        /// second argument to the base overload.
        /// </summary>
        public override void close()
        {
            close(true);
        }

        public void close(bool force)
        {
            close(force, true);
        }

        public void onError(string error)
        {
            Debug.LogError(error);
        }

        /// <summary>
        /// The locker is created on first lock and reused afterwards. It covers the start button
        /// and shows the lock text as a tooltip on click. Only the autobattle variant chosen by the
        /// last setAutoBattleButton is hidden.
        /// </summary>
        public void lockMe(string lockedText, LockReason reason)
        {
            locker = locker ?? new LockableContainer();
            locker.init(null, _startBattleButton.gameObject);
            locker.lockMe(this, _startBattleButton.transform.parent, lockedText, null, reason);
            locker.onButtonClicked(() => { Tooltip.show(LocPath.Locked.ToTooltip(lockedText), locker.lockButton); });
            if (_isAutoBattleActive)
            {
                _startAutoBattleButton.gameObject.SetActive(false);
            }
            else
            {
                _startAutoBattleButtonLocked.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Removes the lock and shows the autobattle variant chosen by setAutoBattleButton again.
        /// </summary>
        public void unlockMe()
        {
            locker.unlockNotNull();
            if (_isAutoBattleActive)
            {
                _startAutoBattleButton.gameObject.SetActive(true);
            }
            else
            {
                _startAutoBattleButtonLocked.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// With no timer text nothing happens. A positive duration starts a visible localized
        /// countdown, which on completion calls this method with 0. Zero or a negative duration
        /// removes any timer on the text and hides it.
        /// </summary>
        public void setTimer(int duration)
        {
            if (_timerText == null)
            {
                return;
            }
            if (duration > 0)
            {
                _timerText.gameObject.SetActive(true);
                var settings = GUITimerSettings.fromDuration(_timerText, duration).apply(
                    (time) => { return string.Format(_localization.instance.localizedOrKey("dialog/pvp_building/progress"), Common.TimeFormatter.formatTimeLong(time)); }
                );
                settings.onComplete += () =>
                {
                    setTimer(0);
                };
                _guiTimer.instance.createUpdateTimer(settings);
            }
            else
            {
                _guiTimer.instance.tryRemoveTimer(_timerText);
                _timerText.gameObject.SetActive(false);
            }
        }

        public LockableContainer locker { get; private set; }

        /// <summary>
        /// Each side is filled only when its dictionary is non-null and non-empty.
        /// </summary>
        public void setBuffs(Dictionary<string, float> playerBuffs, Dictionary<string, float> enemyBuffs)
        {
            if (playerBuffs != null && playerBuffs.Count > 0)
            {
                setBuffsBySide(playerBuffs, _playerBuffs, _localization.instance.localizedOrKey("dialog/hover/prepare_player_buff/name"), true);
            }
            if (enemyBuffs != null && enemyBuffs.Count > 0)
            {
                setBuffsBySide(enemyBuffs, _enemyBuffs, _localization.instance.localizedOrKey("dialog/hover/prepare_enemy_buff/name"), false);
            }
        }

        /// <summary>
        /// Recomputes the idle hate state for every carousel portrait and every team portrait
        /// against the whole enemy list.
        /// </summary>
        private void enemiesHatedHighlightIdle()
        {
            for (int i = 0; i < _inventoryItems.Count; i++)
            {
                enemiesHatedHighlightIdle(_inventoryItems[i]);
            }

            var heroPortraits = _teamList.GetComponentsInChildren<HeroPortrait>();
            for (int i = 0; i < heroPortraits.Length; i++)
            {
                enemiesHatedHighlightIdle(heroPortraits[i]);
            }
        }

        /// <summary>
        /// Combines the statuses of one hero against every enemy. The first non-neutral result is
        /// kept, and a later non-neutral result that differs turns it into Both. E.g. enemies
        /// giving Neutral, HatedBy, Hates end as Both; Neutral, HatedBy, HatedBy end as HatedBy.
        /// The result pulses at the slow speed.
        /// </summary>
        private void enemiesHatedHighlightIdle(HeroPortrait enemyPortrait)
        {
            var hero = ((PlayerHero) enemyPortrait.hero).goHero;
            HateStatus status = HateStatus.Neutral;
            for (int i = 0; i < _enemiesList.viewModel.count; i++)
            {
                var enemy = _enemiesList.viewModel.getItem(i) as GOHero;
                var hate = hero.getAbility(AbilityType.Faction);
                var newStatus = getHateStatus(hate, enemy, hero);
                if (status == HateStatus.Neutral)
                {
                    status = newStatus;
                }

                if (status != newStatus && newStatus != HateStatus.Neutral)
                {
                    status = HateStatus.Both;
                }
            }

            toggleHateHighlight(enemyPortrait.animator, status, SlowHateSpeed);
        }

        /// <summary>
        /// Compares a held enemy with every carousel hero at full speed, with the sprites inverted
        /// because the statuses are taken from the held enemy's side; null clears all.
        /// </summary>
        private void enemiesHatedInventoryHighlight(GOHero goHero)
        {
            var goHeroHate = goHero == null ? null : goHero.getAbility(AbilityType.Faction);
            var inventory = _inventoryItems;

            for (int i = 0; i < inventory.Count; i++)
            {
                var inventoryGoHero = inventory[i].Data.goHero;
                var inventoryItem = inventory[i];
                var status = getHateStatus(goHeroHate, inventoryGoHero, goHero);
                toggleHateHighlight(inventoryItem.animator, status, 1, true);
            }
        }

        /// <summary>
        /// Portraits are paired with model items by index, so the list's HeroPortrait children must
        /// follow the model order. Team entries are unwrapped to their heroes.
        /// </summary>
        private void enemiesHatedHighlight(GOHero goHero, ItemsListView heroEnemiesList)
        {
            var goHeroHate = goHero == null ? null : goHero.getAbility(AbilityType.Faction);
            HeroPortrait[] heroPortraits = heroEnemiesList.GetComponentsInChildren<HeroPortrait>();
            for (int i = 0; i < heroEnemiesList.viewModel.count; i++)
            {
                object enemyData = heroEnemiesList.viewModel.getItem(i);
                GOHero enemy = enemyData is PlayerHero ? ((PlayerHero) enemyData).goHero : (GOHero) enemyData;
                var enemyPortrait = heroPortraits[i];
                var status = getHateStatus(goHeroHate, enemy, goHero);
                toggleHateHighlight(enemyPortrait.animator, status, 1, true);
            }
        }

        /// <summary>
        /// Only goHero's faction ability is checked first: if it targets the enemy's faction the
        /// result is HatedBy. Only then is the enemy's ability checked against goHero's faction,
        /// giving Hates. With no ability on goHero the result is Neutral even if the enemy has one.
        /// </summary>
        private HateStatus getHateStatus(GOHeroAbility hateAbility, GOHero enemyHero, GOHero goHero)
        {
            if (hateAbility == null)
            {
                return HateStatus.Neutral;
            }

            if (hateAbility.target_faction == enemyHero.Faction)
            {
                return HateStatus.HatedBy;
            }

            var enemyHate = enemyHero.getAbility(AbilityType.Faction);

            if (enemyHate == null || goHero == null)
            {
                return HateStatus.Neutral;
            }

            return (enemyHate.target_faction == goHero.Faction) ? HateStatus.Hates : HateStatus.Neutral;
        }

        /// <summary>
        /// Hates and Both set the Hates parameter, HatedBy sets Hated, and Neutral clears both.
        /// invert swaps the Hates and HatedBy sprites, while Both always uses its own sprite. The
        /// portrait must already have the Hate child from checkAddHateAnimator. Visible highlights
        /// are synced to the reference animator's Pulse state on layer 1 so all pulses run in
        /// phase.
        /// </summary>
        private void toggleHateHighlight(Animator animator, HateStatus hateStatus, float speed = 1, bool invert = false)
        {
            animator.SetBool(HatesParameter, hateStatus == HateStatus.Hates || hateStatus == HateStatus.Both);
            animator.SetBool(HatedParameter, hateStatus == HateStatus.HatedBy);
            animator.SetFloat(SpeedParameter, speed);
            var image = animator.gameObject.findChild<Image>(HateImage, false);
            if (hateStatus != HateStatus.Neutral)
            {
                image.sprite = hateStatus == HateStatus.Hates
                    ? (invert ? _hatedSprite : _hatesSprite)
                    : (hateStatus == HateStatus.HatedBy
                        ? (invert ? _hatesSprite : _hatedSprite)
                        : _bothSprite);
                image.gameObject.SetActive(true);
            }
            else
            {
                image.gameObject.SetActive(false);
            }

            if (hateStatus != HateStatus.Neutral)
            {
                animator.sync(_toSyncHateAnimator, 1, "Pulse");
            }
        }

        /// <summary>
        /// Marks the portrait as successful and darkens it exactly when the hero is on the team.
        /// </summary>
        private void setHeroSelected(PlayerHero data, GameObject go)
        {
            bool isHeroSelected = this.isHeroSelected(data);
            go.toggleSuccess(isHeroSelected);
            go.GetComponent<HeroPortrait>().setDarkened(isHeroSelected);
        }

        /// <summary>
        /// Team membership is decided by id, not by object reference.
        /// </summary>
        private bool isHeroSelected(PlayerHero data)
        {
            ItemsListViewModel<PlayerHero> vm = (ItemsListViewModel<PlayerHero>) _teamList.viewModel;
            bool isHeroSelected = vm.has((hero) => hero.id == data.id);
            return isHeroSelected;
        }

        /// <summary>
        /// Cancels the pending end-of-tween task and any running iTween on the object, so a new
        /// animation starts from a clean state.
        /// </summary>
        private void clearCurrentAnimation(GameObject item)
        {
            if (_animationTasks.ContainsKey(item))
            {
                _scheduler.instance.remove(_animationTasks[item]);
                _animationTasks.Remove(item);
            }

            iTween.Stop(item);
        }

        /// <summary>
        /// Aligns the new stamina's BlinkIn/BlinkOut cycle on layer 0 with the first other
        /// initialized team stamina; with none found, nothing is synced.
        /// </summary>
        private void syncStaminaAnimator(HeroPortraitStamina target)
        {
            HeroPortraitStamina[] staminas = _teamList.GetComponentsInChildren<HeroPortraitStamina>();
            for (int i = 0; i < staminas.Length; i++)
            {
                var other = staminas[i];
                if (!other.initialized || other == target)
                {
                    continue;
                }

                Animator targetStamina = target.cycledStaminaPart;
                targetStamina.sync(
                    other.cycledStaminaPart,
                    0,
                    "BlinkIn",
                    "BlinkOut");
                break;
            }
        }

        private Animator _toSyncHateAnimator;

        /// <summary>
        /// Hidden reference animator for hate pulses: it uses unscaled time so it keeps running
        /// when time scale is 0, and once ready it is set to the Hates state at slow speed.
        /// </summary>
        private void createSyncHateAnimator()
        {
            _toSyncHateAnimator = new GameObject("SyncHateAnimator").getOrAddComponent<Animator>();
            _toSyncHateAnimator.runtimeAnimatorController = _hateAnimator;
            _toSyncHateAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;

            _toSyncHateAnimator.onReady(() =>
            {
                _toSyncHateAnimator.SetBool(HatesParameter, true);
                _toSyncHateAnimator.SetFloat(SpeedParameter, SlowHateSpeed);
            });
        }

        /// <summary>
        /// Only the three known buff keys produce an icon; other keys and zero values are skipped.
        /// Each shown buff adds a description line: the text after the first underscore picks the
        /// localization key, and the value is shown as a truncated percent, e.g. "hero_crit" at
        /// 0.125 gives key "dialog/hover/prepare_buff/crit" with 12. The tooltip click handler is
        /// replaced only when at least one line was written.
        /// </summary>
        private void setBuffsBySide(Dictionary<string, float> buffs, RectTransform buffsLocation, string tooltipTitle, bool isPlayer)
        {
            var buffDescription = string.Empty;

            foreach (var buff in buffs)
            {
                var spriteName = string.Empty;
                switch (buff.Key)
                {
                    case "hero_crit":
                        spriteName = "ship_crit_buff";
                        break;
                    case "hero_hp":
                        spriteName = "ship_hp_buff";
                        break;
                    case "hero_dmg":
                        spriteName = "ship_dmg_buff";
                        break;
                }
                if (string.IsNullOrEmpty(spriteName) || buff.Value == 0)
                {
                    continue;
                }

                var buffIcon = _buffImage.dupe();
                buffIcon.defaults(buffsLocation.transform);
                buffIcon.sprite = BuffIconHelper.getSprite(spriteName);
                buffIcon.color = isPlayer ? GUIConstant.ColorBuffPlayer : GUIConstant.ColorBuffEnemy;
                buffIcon.gameObject.SetActive(true);

                float actualBuff = buff.Value * 100;
                buffDescription +=
                    string.Format(_localization.instance.localizedOrKey(string.Format("dialog/hover/prepare_buff/{0}", buff.Key.Substring(buff.Key.IndexOf('_') + 1))), (int) actualBuff)
                    + "\n";
            }

            if (!string.IsNullOrEmpty(buffDescription))
            {
                buffsLocation.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
                buffsLocation.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
                {
                    Tooltip.show(new Tooltip.Settings
                    {
                        appendToGO = buffsLocation.gameObject,
                        title = tooltipTitle,
                        description = buffDescription
                    }, buffsLocation.transform);
                });
            }
        }
    }
}
