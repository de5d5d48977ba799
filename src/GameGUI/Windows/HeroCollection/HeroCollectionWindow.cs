/*
 * Shows the player's heroes in a vertical carousel under two tabs, Collected backed by the
 * available list model and Locked by the unavailable one, and creates the carousel's portraits
 * itself. The presenter hands over both models in init; their onRefresh events rebuild the
 * carousel when the current tab's list has changed, onRefreshed plays an upgrade animation on the
 * changed portrait, and onRemoving fades out a portrait on the Locked tab. Clicking a portrait
 * freezes scrolling near it, opens a context menu and darkens the other portraits. Hiding the menu
 * restores scrolling a few frames later unless a global lock event is in force. The window also
 * shows the collection weight with a counting animation and switches between the inventory button
 * and its locked variant.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using Core;
using Data.GameObjects;
using Game;
using Game.Stat;
using GameGUI.Animations;
using GameGUI.Carousel;
using GameGUI.ListView;
using GameGUI.Notification;
using GameGUI.Widgets;
using Platform;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI.Windows.HeroCollection
{
    public class HeroCollectionWindow : BulkyWindow, ICarouselFactory<PlayerHero>
    {
        /// <summary>
        /// Created in initTabs during Awake; the Locked tab is only enabled while the unavailable
        /// list has items.
        /// </summary>
        public TabPanel<Tabs> tabsPanel { get; private set; }
        /// <summary>
        /// Write-only switch for the get-new-heroes button.
        /// </summary>
        public bool getHeroActive { set { _getNewHeroesButton.gameObject.SetActive(value); } }

        [SerializeField] private Image _collectionWeightIcon;
        [SerializeField] private Text _collectionWeightText;
        [SerializeField] private Button _getNewHeroesButton;
        [SerializeField] private Button _inventoryButton;
        [SerializeField] private Button _inventoryLockButton;
        [SerializeField] private HeroPortraitContextMenu portraitContextMenu;
        [SerializeField] private CarouselVerticalScroller _scrollRect;
        [SerializeField] private HeroCollectionCarouselHeroPortrait _heroPortraitPrefab;

        private readonly LazyInjection<IGUIAnimation> _guiAnimation = new LazyInjection<IGUIAnimation>();
        private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();
        /// <summary>
        /// Portraits made by Create; destroyed on each rebuild, or one by one after a remove fade.
        /// </summary>
        private List<HeroCollectionCarouselHeroPortrait> _contentItems = new List<HeroCollectionCarouselHeroPortrait>();
        private Carousel<PlayerHero> _carousel;
        /// <summary>
        /// Stays false until a tab is first selected; until then updateScrollContent does nothing.
        /// </summary>
        private bool _tabSelected;
        /// <summary>
        /// Snapshot of the list last shown; an equal sequence skips the carousel rebuild.
        /// </summary>
        private List<PlayerHero> _prevList = new List<PlayerHero>();

        /// <summary>
        /// The hero pair of the running upgrade animation, written into the carousel once it
        /// finishes.
        /// </summary>
        private PlayerHero _before;
        private PlayerHero _after;
        private ItemsListViewEventModel<PlayerHero> _availableHeroesModel;
        private ItemsListViewEventModel<PlayerHero> _unavailableHeroesModel;
        /// <summary>
        /// Set by the one_element_interactive_lock event; while true, hiding the menu does not
        /// unlock scrolling.
        /// </summary>
        private bool _lockedByEvent;
        /// <summary>
        /// Blocks portrait clicks during a remove fade; cleared on enable, on tab change and when
        /// the fade completes.
        /// </summary>
        private bool _removeAnimationRunning;

        protected override void Awake()
        {
            _getNewHeroesButton.onClick.AddListener(
                () =>
                    {
                        var e = new StatEvent(StatEventType.hero_flow, new List<EventField> { new EventField("reason", EventFieldType.gd, "get_heroes_click") });
                        TheGame.ioc.getClass<IStat>().sendEvent(e);
                        // The carousel is rebuilt when the store closes, since purchases can
                        // change the lists.
                        Game.Store.StoreHelper.showStore(Game.Store.ProductCategory.heroes, view => view.onClosed += _ => updateScrollContentWithReset());
                    });
            _inventoryButton.onClick.AddListener(
                () => { guiManager.instance.loadWindow<Gear.GearWindow>().showInventory(); });
            _inventoryLockButton.onClick.AddListener(
                () =>
                    {
                        var settings = new Tooltip.Settings(_inventoryLockButton.gameObject, "inventory_lock");
                        var tooltip = TheGame.ioc.getClass<IGUILoader>().loadPanel<Tooltip>(_inventoryLockButton.transform);
                        tooltip.show(settings);
                    });
            initTabs();
            portraitContextMenu.hide();
            portraitContextMenu.onInfo += heroId => openHeroInfoScreen(heroId);
            // StartCoroutine cannot run on an inactive object, so the scroll re-enable is only
            // scheduled while the window is active.
            portraitContextMenu.onHidden += () =>
                {
                    if (gameObject.activeInHierarchy)
                    {
                        StartCoroutine(deferredEnableScrollIfMenuHidden());
                    }
                    togglePortraitsDarkened(false);
                };

            _collectionWeightIcon.color = _collectionWeightText.color = GUIConstant.ColorAttention;
            _collectionWeightIcon.GetComponent<Button>().onClick.AddListener(
                () => Tooltip.show("collection_power", _collectionWeightIcon));

            // Removed again in OnDestroy.
            _eventDispatcher.instance.addEventListener("one_element_interactive_lock", onlyElementInteractiveEvent);
            
            base.Awake();
        }

        private void OnEnable()
        {
            _removeAnimationRunning = false;
        }

        public ICarouselItem<PlayerHero> Create(RectTransform parent)
        {
            var portrait = _heroPortraitPrefab.gameObject.InstantiateInParent<HeroCollectionCarouselHeroPortrait>(parent, false);
            // Whether the current tab is Collected is fixed at creation, which is why a tab change
            // rebuilds every portrait.
            portrait.SetEnvironment(tabsPanel.currentTab == Tabs.Collected, onItemClicked, refreshOtherItems, onAnimationFinished, syncUpgradeArrow);
            _contentItems.Add(portrait);
            return portrait;
        }

        /// <summary>
        /// Re-reads gear on every portrait except the one passed in.
        /// </summary>
        private void refreshOtherItems(PlayerHero data)
        {
            foreach (var portrait in _contentItems)
            {
                if (data != portrait.Data)
                {
                    portrait.updateGear(portrait.Data);
                }
            }
        }

        /// <summary>
        /// Writes the finished upgrade into the carousel and clears the pending pair.
        /// </summary>
        private void onAnimationFinished()
        {
            updateCarouselItem(_before, _after);
            _before = null;
            _after = null;
        }

        private void updateCarouselItem(PlayerHero before, PlayerHero after)
        {
            if (before != null && after != null)
            {
                _carousel.ReplaceData(before, after);
            }
        }

        private void updateScrollContentWithReset()
        {
            updateScrollContent();
        }

        /// <summary>
        /// Shows the current tab's list; when it differs from the last snapshot, all portraits are
        /// destroyed and a new carousel is built with tab-specific grid spacing (Collected: bottom
        /// padding 80, row spacing 120; Locked: 64 and 104). An unchanged list only resets the
        /// scroller when asked. TryReady runs in both cases.
        /// </summary>
        private void updateScrollContent(bool resetScroller = true)
        {
            if (!_tabSelected)
            {
                return;
            }
            var availableHeroes = tabsPanel.currentTab == Tabs.Collected ? _availableHeroesModel.current : _unavailableHeroesModel.current;
            // A separate copy, so later edits to the model's list cannot change _prevList and
            // break the comparison.
            var copy = availableHeroes.GetRange(0, availableHeroes.Count);

            if (!copy.SequenceEqual(_prevList))
            {
                portraitContextMenu.hide();

                foreach (var contentItem in _contentItems)
                {
                    Destroy(contentItem.gameObject);
                }

                _contentItems.Clear();

                var gridLayoutParams = _scrollRect.Content.GetComponent<GridLayoutGroup>();
                gridLayoutParams.padding.bottom = tabsPanel.currentTab == Tabs.Collected ? 80 : 64;
                gridLayoutParams.spacing = new Vector2(gridLayoutParams.spacing.x, tabsPanel.currentTab == Tabs.Collected ? 120 : 104);

                _carousel = new Carousel<PlayerHero>(_scrollRect, this);

                if (resetScroller)
                    _carousel.ResetScroller();

                _carousel.Init(copy);

                _prevList.Clear();
                _prevList = copy;
            }
            else
            {
                if (resetScroller)
                    _carousel.ResetScroller();
            }
            TryReady();
        }

        /// <summary>
        /// Runs only while the Collected tab is shown and the two items are not equal.
        /// </summary>
        private void animateAvailableUpgraded(object before, object after, int item)
        {
            if (tabsPanel.currentTab == Tabs.Collected && !before.Equals(after))
            {
                animateUpgraded(before, after, item);
            }
        }

        /// <summary>
        /// Same as the Collected variant, for the Locked tab and list.
        /// </summary>
        private void animateUnavailableUpgraded(object before, object after, int item)
        {
            if (tabsPanel.currentTab == Tabs.Locked && !before.Equals(after))
            {
                animateUpgraded(before, after, item);
            }

        }

        /// <summary>
        /// item indexes the current tab's list; the portrait showing that hero's id gets the before
        /// and after heroes and plays its upgrade animation. The carousel data is replaced when the
        /// stamina animation ends, or at once if the window is inactive. On the Collected tab the
        /// upgrade arrow is also synced.
        /// </summary>
        private void animateUpgraded(object before, object after, int item)
        {
            var model = tabsPanel.currentTab == Tabs.Collected ? _availableHeroesModel : _unavailableHeroesModel;
            var targetHero = model.getItem(item) as PlayerHero;

            foreach (var childPortrait in _scrollRect.Content.GetComponentsInChildren<HeroCollectionCarouselHeroPortrait>())
            {
                if (childPortrait.Data.id == targetHero.id)
                {
                    _before = before as PlayerHero;
                    _after = after as PlayerHero;

                    childPortrait.onStaminaAnimationFinished = () => updateCarouselItem(before as PlayerHero, after as PlayerHero);
                    childPortrait.animateUpgraded(before as IHero, after as IHero, true);

                    if (!gameObject.activeInHierarchy)
                    {
                        onAnimationFinished();
                    }
                    else
                    {
                        if (tabsPanel.currentTab == Tabs.Collected)
                            syncUpgradeArrow(childPortrait.experience);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Sets the portrait's unlocking animator flag, then fades it out after 0.5 s over 1 s. On
        /// completion the portrait is dropped and the carousel rebuilt without resetting the scroll
        /// position. The list has changed, so the rebuild goes through.
        /// </summary>
        private void animateRemove(object item)
        {
            var portraits = _scrollRect.Content.GetComponentsInChildren<HeroCollectionCarouselHeroPortrait>();

            foreach (var portrait in portraits)
            {
                if (portrait.Data.id == (item as PlayerHero).id)
                {
                    portrait.experience.GetComponent<Animator>().SetBool("unlocking", true);
                    Action onComplete = () =>
                        {
                            _contentItems.Remove(portrait);

                            portrait.gameObject.disableDestroy();
                            updateScrollContent(false);

                            _removeAnimationRunning = false;
                        };
                    _removeAnimationRunning = true;
                    _guiAnimation.instance.fadeObject(
                        new FaderSettings
                            {
                                target = portrait.gameObject,
                                delay = 0.5f,
                                time = 1f,
                                onComplete = onComplete,
                                isFadeIn = false
                            });
                    break;
                }
            }
        }

        protected override void OnDestroy()
        {
            _availableHeroesModel.onRefresh -= updateScrollContentWithReset;
            _availableHeroesModel.onRefreshed -= animateAvailableUpgraded;

            _unavailableHeroesModel.onRefresh -= updateScrollContentWithReset;
            _unavailableHeroesModel.onRefreshed -= animateUnavailableUpgraded;
            _unavailableHeroesModel.onRemoving -= animateRemove;

            _eventDispatcher.instance.removeEventListener("one_element_interactive_lock", onlyElementInteractiveEvent);					
            base.OnDestroy();
        }

        /// <summary>
        /// Each handler is removed before it is added, so calling init again does not
        /// double-subscribe. Only the unavailable list drives the remove animation.
        /// </summary>
        public void init(ItemsListViewEventModel<PlayerHero> availableHeroesModel, ItemsListViewEventModel<PlayerHero> unavailableHeroesModel)
        {
            _availableHeroesModel = availableHeroesModel;
            _unavailableHeroesModel = unavailableHeroesModel;

            _availableHeroesModel.onRefresh -= updateScrollContentWithReset;
            _availableHeroesModel.onRefresh += updateScrollContentWithReset;
            _availableHeroesModel.onRefreshed -= animateAvailableUpgraded;
            _availableHeroesModel.onRefreshed += animateAvailableUpgraded;

            _unavailableHeroesModel.onRefresh -= updateScrollContentWithReset;
            _unavailableHeroesModel.onRefresh += updateScrollContentWithReset;
            _unavailableHeroesModel.onRefreshed -= animateUnavailableUpgraded;
            _unavailableHeroesModel.onRefreshed += animateUnavailableUpgraded;
            _unavailableHeroesModel.onRemoving -= animateRemove;
            _unavailableHeroesModel.onRemoving += animateRemove;
        }

        /// <summary>
        /// If the label already holds a number, it counts from that value to the new weight with
        /// rounded steps, e.g. 120 to 150. Otherwise, as when it is empty, the value is set
        /// directly.
        /// </summary>
        public void updateCollectionWeight(int weight)
        {
            int val;
            if (int.TryParse(_collectionWeightText.text, out val))
            {
                _guiAnimation.instance.changeNumber(new NumberAdditionSettings
                    {
                        target = _collectionWeightText.gameObject,
                        from = val,
                        to = weight,
                        onChange = value => _collectionWeightText.text = Utils.roundFloat(value).ToString()
                    });
            }
            else
            {
                _collectionWeightText.text =
                    weight.ToString();
            }
        }

        /// <summary>
        /// Exactly one of the two buttons is visible.
        /// </summary>
        public void updateInventoryButtonEnabled(bool isEnable)
        {
            _inventoryButton.gameObject.SetActive(isEnable);
            _inventoryLockButton.gameObject.SetActive(!isEnable);
        }

        private void initTabs()
        {
            // The predicate reads _unavailableHeroesModel when evaluated, so the Locked tab is
            // usable only while that list holds heroes; Collected always is.
            tabsPanel = TabPanel.createAfterDivider(gameObject)
                                .init<Tabs>(tab => tab == Tabs.Collected || _unavailableHeroesModel.count > 0);
            tabsPanel.onSelected += tabChanged;
            GameGUI.Notification.NotificationUtils.notifyMeAbout(tabsPanel.tabButton(Tabs.Collected).gameObject, NotificationType.HeroUpgrade);
            GameGUI.Notification.NotificationUtils.notifyMeAbout(tabsPanel.tabButton(Tabs.Locked).gameObject, NotificationType.HeroNew, NotificationType.HeroUnlock);
        }

        /// <summary>
        /// Ignored during a remove fade; otherwise clamps scroll movement, pins the content near
        /// the portrait, reopens the menu on it and darkens every other portrait.
        /// </summary>
        public void onItemClicked(HeroPortrait item)
        {
            if (_removeAnimationRunning)
                return;
            var targetPortrait = item;
            _scrollRect.Movement = CarouselScroller.MovementType.Clamped;
            freezeScrollOnPortrait(targetPortrait);
            portraitContextMenu.hide();
            portraitContextMenu.show(targetPortrait);
            togglePortraitsDarkened(true, targetPortrait);
        }

        protected override void Start()
        {
            base.Start();
            StartCoroutine(WaitCoroutine());
        }

        private void tabChanged(Tabs toTab)
        {
            // Enables content updates and drops any pending remove state; content is only rebuilt
            // while active.
            _tabSelected = true;
            _removeAnimationRunning = false;

            if (gameObject.activeInHierarchy)
                updateScrollContent(true);
        }

        /// <summary>
        /// Waits for the end of the first frame and for the window to become active, then shows the
        /// list with a scroller reset.
        /// </summary>
        private IEnumerator WaitCoroutine()
        {
            yield return new WaitForEndOfFrame();
            while (!gameObject.activeInHierarchy)
            {
                yield return null;
            }
            updateScrollContent(true);
        }

        /// <summary>
        /// Locates the hero in the current tab's list; an unknown id does nothing. The info screen
        /// gets an array copy of the list and the hero's index, then a hero_portrait_interact
        /// double-click event is dispatched.
        /// </summary>
        private void openHeroInfoScreen(string heroId)
        {
            _scrollRect.StopMovement();
            var modelToUse = tabsPanel.currentTab == Tabs.Collected ? _availableHeroesModel : _unavailableHeroesModel;
            var currentList = modelToUse.current;
            var currentHeroIndex = currentList.FindIndex(hero => hero.id == heroId);

            if (currentHeroIndex == -1)
            {
                return;
            }
            var copy = new PlayerHero[currentList.Count];
            currentList.CopyTo(copy, 0);
            guiManager.instance.openScreen<HeroInfoScreen>(string.Empty, screen => screen.show(copy, currentHeroIndex));
            _eventDispatcher.instance.executeEvent("hero_portrait_interact", ItemsListView.ClickType.DoubleClick);
        }

        private void togglePortraitsDarkened(bool darkened, HeroPortrait skip = null)
        {
            foreach (var childPortrait in _scrollRect.Content.GetComponentsInChildren<HeroPortrait>())
            {
                if (childPortrait != skip)
                {
                    childPortrait.setDarkened(darkened);
                }
            }
        }

        /// <summary>
        /// Works in content-space Y, where scrolling down grows anchoredPosition.y. For a portrait
        /// at localPosition.y -1000: minY = 760 and maxY = 1260, or 1460 on Collected. Content
        /// above 760 is pulled to 760; if the viewport bottom (height plus the original content Y)
        /// is below maxY, content moves to maxY minus the height. Scrolling is then locked.
        /// </summary>
        private void freezeScrollOnPortrait(HeroPortrait targetPortrait)
        {
            _scrollRect.StopMovement();
            var content = _scrollRect.Content.GetComponent<RectTransform>();
            var scrollRect = _scrollRect.GetComponent<RectTransform>();

            var scrollRectHeight = scrollRect.rect.height;

            var contentY = content.anchoredPosition.y;
            var bottomContentY = scrollRectHeight + contentY;

            var minY = -(targetPortrait.transform.localPosition.y + 240);
            var maxY = -(targetPortrait.transform.localPosition.y - 140 - 120);

            if (tabsPanel.currentTab == Tabs.Collected)
            {
                maxY += 200;
            }

            // Fix contents position in case portrait near front/end of list
            if (contentY > minY)
            {
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, minY);
            }

            if (bottomContentY < maxY)
            {
                content.anchoredPosition = new Vector2(content.anchoredPosition.x, maxY - scrollRectHeight);
            }

            _scrollRect.Locked = true;
        }

        /// <summary>
        /// Waits five frames, then restores elastic movement only if the menu is still hidden. If
        /// another click reopened it in the meantime, scrolling stays frozen; an event lock keeps
        /// it locked either way.
        /// </summary>
        private IEnumerator deferredEnableScrollIfMenuHidden()
        {
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;

            if (!portraitContextMenu.gameObject.activeSelf)
            {
                _scrollRect.Movement = CarouselScroller.MovementType.Elastic;

                if (!_lockedByEvent)
                    _scrollRect.Locked = false;
            }
        }

        /// <summary>
        /// Skipped while the window is inactive, since the coroutine could not start.
        /// </summary>
        private void syncUpgradeArrow(HeroPortraitExperience experience)
        {
            if (!gameObject.activeSelf)
                return;

            StartCoroutine(syncUpgradeArrowCoroutine(experience));
        }
        /// <summary>
        /// Waits until this arrow's animator reaches the move state, giving up if it is no longer
        /// upgradable. It then finds another portrait's arrow already in move and passes it to sync
        /// with offset 0.
        /// </summary>
        private IEnumerator syncUpgradeArrowCoroutine(HeroPortraitExperience experience)
        {
            var target = experience.GetComponent<Animator>();
            while (target != null && !target.GetCurrentAnimatorStateInfo(0).IsName("move"))
            {
                if (!target.GetBool("upgradable"))
                    yield break;

                yield return null;
            }

            var experiences = _scrollRect.Content.GetComponentsInChildren<HeroPortraitExperience>();
            var withMovingArrow = experiences.find(item =>
                {
                    if (item == experience)
                    {
                        return false;
                    }

                    var itemAnimator = item.GetComponent<Animator>();
                    return itemAnimator.GetCurrentAnimatorStateInfo(0).IsName("move");
                });

            if (withMovingArrow != null)
            {
                target.sync(withMovingArrow.GetComponent<Animator>(), 0);
            }
        }

        /// <summary>
        /// The event value must be a bool; it locks or unlocks scrolling and is remembered for when
        /// the context menu hides.
        /// </summary>
        private void onlyElementInteractiveEvent(object value)
        {
            _scrollRect.Locked = (bool)value;
			_lockedByEvent = (bool)value;
        }
    }
}
