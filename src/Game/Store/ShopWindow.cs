/*
 * Dialog that lists store products of one category in a two-per-row carousel and handles claiming,
 * buying and funnel statistics for them. A caller sets model and items, then calls show(category),
 * which wraps items in a StoreScreenItemsViewModel, filters them through it and builds or
 * refreshes the carousel; the window reports itself ready only after that pass ends. Card buttons
 * call back into the claim and buy handlers, and purchases go to the model after an optional id
 * swap. Each step of the visit is sent as a shop_funnel event, and global events can lock
 * scrolling or trigger a full refetch through StoreHelper.
 */
using System;
using System.Collections.Generic;
using Core;
using Data.GameObjects;
using Game.Auxiliary;
using GameGUI;
using GameGUI.Animations;
using GameGUI.Carousel;
using GameGUI.Sorting;
using Platform;
using Server;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Store {
    public class ShopWindow : GUIDialog, IPrioritizedSorting, ICarouselFactory<StoreEntry> {
        private const string LogTag = "ShopWindow";

        [SerializeField] private CarouselHorizontalScroller _scrollRect;
        /// <summary>
        /// Created anew whenever the number of entries changes; otherwise it is kept so existing
        /// cards only receive new data.
        /// </summary>
        private Carousel<StoreEntry> _carousel;

        public Text title;

        public RectTransform container;

        private readonly LazyInjection<ILog> _log = new LazyInjection<ILog>();
        private readonly LazyInjection<Quest.IQuestsModel> _questModel = new LazyInjection<Quest.IQuestsModel>();
        private readonly LazyInjection<IGameEffects> _gameEffects = new LazyInjection<IGameEffects>();
        private readonly LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
        private readonly LazyInjection<Data.ILocalization> _localization = new LazyInjection<Data.ILocalization>();
        private readonly LazyInjection<IGUIAnimation> _guiAnimation = new LazyInjection<IGUIAnimation>();
        private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();
        private readonly LazyInjection<IEventDispatcher> _eventDispatcher = new LazyInjection<IEventDispatcher>();
        private LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
        private readonly LazyInjection<Stat.IStat> _stat = new LazyInjection<Stat.IStat>();
        private readonly LazyInjection<Stat.IStatDataAggregator> _statDataAggregator = new LazyInjection<Stat.IStatDataAggregator>();
        private LazyInjection<TechTree.ITechTreeModel> _techTreeModel = new LazyInjection<TechTree.ITechTreeModel>();

        [SerializeField] private RectTransform _content;
        [SerializeField] private ShopItem _shopItemPrefab;

        [SerializeField] private Currency _currency;
        [SerializeField] private Text _timerText;

        /// <summary>
        /// Optional map from a clicked item id to the id actually purchased; ids without an entry
        /// are bought as they are.
        /// </summary>
        public Dictionary<string, string> swapItems;

        public System.Action availableOnlyUpdated;

        private List<string> _availableOnly;
        /// <summary>
        /// Every assignment, even of the same list, invokes availableOnlyUpdated when a handler is
        /// attached.
        /// </summary>
        public List<string> availableOnly {
            get { return _availableOnly; }
            set {
                _availableOnly = value;
                if (availableOnlyUpdated != null) {
                    availableOnlyUpdated();
                }
            }
        }

        /// <summary>
        /// Filters items for the current category; replaced on every initViewModel call, with the
        /// previous one disposed first.
        /// </summary>
        private StoreScreenItemsViewModel _itemsViewModel;

        private MessageBoxWindow _messageBoxWindow;

        /// <summary>
        /// Time.time at the last successful show; close and the funnel stats measure time on screen
        /// from it.
        /// </summary>
        private float   _openTime;

        private int _firstRowPlacesCount  = 0;
        private int _secondRowPlacesCount = 0;

        /// <summary>
        /// Copied from the container's HorizontalLayoutGroup spacing on each show.
        /// </summary>
        public float layoutSpacing;

        public StoreScreenModel model { get; set; }

        public ProductCategory category { get; private set; }
        public IList<ProductWrapper> items { get; set; }

        public SortingPriority sorting => SortingPriority.High;

        public bool isLocked;

        /// <summary>
        /// True from construction and again from each showTitleAndItems until showItems finishes,
        /// which keeps isReady false while the carousel is rebuilt.
        /// </summary>
        private bool _isLoadingItems = true;

        public override bool isReady {
            get {
                return base.isReady && !_isLoadingItems;
            }
        }

        protected override void Awake() {
            base.Awake();
            // Both listeners are removed again in OnDestroy.
            _eventDispatcher.instance.addEventListener("one_element_interactive_lock", onlyElementInteractiveEvent);
            _eventDispatcher.instance.addEventListener("subscriptions_update", storeUpdate);
            _timerText.gameObject.SetActive(false);
        }

        protected override void Start() {
            base.Start();
            updateScrollRect();
        }

        /// <summary>
        /// Sets the container layout's left and right padding to half the difference between this
        /// window's width and the content's horizontal inset. For example, rect.x = -640 and
        /// _content.offsetMin.x = -40 give (1280 - 80) / 2 = 600 pixels on each side.
        /// </summary>
        void updateScrollRect() {
            var bgVisibleWidth = (Math.Abs(GetComponent<RectTransform>().rect.x * 2) - 
                                  Math.Abs(_content.offsetMin.x * 2)) / 2.0f;

            var layoutGroup = container.GetComponent<LayoutGroup>();
            var padding = layoutGroup.padding;
            // The value is truncated to int before Abs, so the padding is never negative.
            var val = Math.Abs((int)bgVisibleWidth);
            layoutGroup.padding.right = val;
            padding.left = val;
        }

        protected override void OnDestroy() {
            // Disposing the view model detaches its global_flags_changed listener.
            if (_itemsViewModel != null) {
                _itemsViewModel.Dispose();
            }

            _eventDispatcher.instance.removeEventListener("one_element_interactive_lock", onlyElementInteractiveEvent);
            _eventDispatcher.instance.removeEventListener("subscriptions_update", storeUpdate);
            base.OnDestroy();
        }

        public void show(ProductCategory category) {
            this.category = category;
            // Opening the clan tab marks ClanShop notifications as seen.
            if (category == ProductCategory.clan) {
                TheGame.ioc.getClass<GameGUI.Notification.IGUINotificationAggregator>().seenNotifications(GameGUI.Notification.NotificationType.ClanShop);
            }

            layoutSpacing = container.GetComponent<HorizontalLayoutGroup>().spacing;

            // The view model must exist before showTitleAndItems filters through it, and items
            // must already be set.
            initViewModel(category);

            base.show();
            // With no products the window shows an error and force-closes itself without sending a
            // shop_open event.
            if (items.Count > 0) {
                showTitleAndItems(category);
                _openTime = Time.time;

                // prev_screen records the screen that was active when the shop opened.
                shopStat("shop_open", string.Empty, isLocked, guiManager.instance.currentScreen.name);
            } else {
                MessageBoxWindow.showError("error/nothing_available");
                close(true, true);
            }
        }

        /// <summary>
        /// The category is captured only for the re-render callback, so a flag change redraws that
        /// same tab.
        /// </summary>
        private void initViewModel(ProductCategory category) {
            if (_itemsViewModel != null) {
                _itemsViewModel.Dispose();
            }

            _itemsViewModel = new StoreScreenItemsViewModel(items);
            _itemsViewModel.onStateChanged += () => {
                showTitleAndItems(category);
            };
        }

        /// <summary>
        /// Calls arriving within about a millisecond of the last open are ignored entirely, base
        /// close included; otherwise shop_closed is sent with the time spent open.
        /// </summary>
        public override void close() {
            var duration = Time.time - _openTime;
            if (duration > 0.001f) {
                base.close();

                shopStat("shop_closed", string.Empty, isLocked, null, duration);
            }
        }

        #region clan purchases timer

        /// <summary>
        /// A positive value shows the timer text, which the GUI timer refreshes as a countdown from
        /// that duration through a localized template; zero or less removes the timer and hides the
        /// text.
        /// </summary>
        public void setClanTimer(long cooldownStop) {
            if (cooldownStop > 0) {
                _timerText.gameObject.SetActive(true);
                _guiTimer.instance.createUpdateTimer(GUITimerSettings.
                                                     fromDuration(_timerText, cooldownStop).apply(time => {
                    return string.Format(TheGame.ioc.getClass<Data.ILocalization>().localizedOrKey("dialog/pvp_building/progress"), 
                                         Common.TimeFormatter.formatTimeLong(time));
                }));
            } else {
                _guiTimer.instance.tryRemoveTimer(_timerText);
                _timerText.gameObject.SetActive(false);
            }
        }

        #endregion
        /// <summary>
        /// Filters the view model, picks the currency display, turns each visible product into a
        /// StoreEntry and feeds the carousel, then clears _isLoadingItems and calls TryReady.
        /// </summary>
        private void showItems(ProductCategory category) {
            var categories = new List<string> { category.ToString().ToLower() };

            var mergeAoD = true;

            // Ships are listed together with tech point products and keep the view model's filter
            // order instead of being sorted.
            if (category == ProductCategory.ship) {
                categories.Add(ProductCategory.tech_points.ToString().ToLower());

                mergeAoD = false;
            }

            _itemsViewModel.setCategory(categories, mergeAoD);

            // Categories without a case leave the currency type as it was.
            switch (category) {
                case ProductCategory.ship: _currency.type = Currency.Type.gold_premium_techpoints; break;
                case ProductCategory.tech_points: _currency.type = Currency.Type.premium_techpoints; break;
                case ProductCategory.clan:
                    _currency.type = Currency.Type.clan_points;
                    break;
            }

            var items = new List<StoreEntry>();

            for (var i = 0; i != _itemsViewModel.count; ++i) {
                var item = _itemsViewModel.getItem(i);
                var itemId = item.id;
                // A category string that matches no enum member makes Enum.Parse throw.
                var cat = (ProductCategory) Enum.Parse(typeof(ProductCategory), item.client.category);
                var entry = new StoreEntry() { itemId = itemId, wrapper = item, category = cat };
                items.Add(entry);
               
            }

            // With an equal count the existing cards are reused by swapping entries index by
            // index. Example: 6 old and 6 new entries give 6 ReplaceData calls; 6 old and 5 new
            // destroy every card and rebuild the carousel.
            if (_storeList != null) {
                if (_storeList.Count == items.Count) {
                    for (var i = 0; i != items.Count; ++i) {
                        _carousel.ReplaceData(_storeList[i], items[i]);
                    }
                    _storeList = items;

                    _isLoadingItems = false;
                    TryReady();
                    return;
                }

                _storeList.Clear();
                _storeList = null;
            }

            _storeList = items;
            // Cards of the previous carousel are destroyed before the new one creates its own
            // through Create.
            clearShopItems();

            _carousel = new Carousel<StoreEntry>(_scrollRect, this, itemsInRow: 2);
            _carousel.ResetScroller();
            _carousel.Init(items);

            _isLoadingItems = false;
            TryReady();
        }

        /// <summary>
        /// Called after items has been replaced; rebuilds the view model over the new list and
        /// redraws the current category.
        /// </summary>
        public void updateContent() {
            initViewModel(category);
            showItems(category);
        }

        #region carousel

        private List<StoreEntry> _storeList;

        /// <summary>
        /// Carousel factory hook: each card is wired to this window's click handlers and recorded
        /// so clearShopItems can destroy it later.
        /// </summary>
        public ICarouselItem<StoreEntry> Create(RectTransform parent) {
            var go = _shopItemPrefab.gameObject.InstantiateInParent<ShopItem>(parent, false);
            go.SetEnvironment(this, onClaimButtonClick, onClickedCheckSuccess, onBuyButtonClick);
            _shopItems.Add(go);

            return go;
        }

        #endregion

        private List<ShopItem> _shopItems = new List<ShopItem>(); 
        /// <summary>
        /// Subscriptions are claimed through the store model; other items claim their free quest,
        /// and the card's claim button is disabled at once so it cannot be pressed again.
        /// </summary>
        private void onClaimButtonClick(ShopItem itemGO) {
            if (itemGO.Data.wrapper.isSubscription) {
                model.claimSubscription(itemGO.Data.wrapper);
            } else {
                _questModel.instance.onClaim(itemGO.Data.wrapper.questForFree, null, null);
                itemGO.claimButton.interactable = false;
            }
        }

        /// <summary>
        /// Ship purchases first show a warning filled with the refund percent and count, and buying
        /// happens only if the player confirms with OK; other categories buy immediately.
        /// </summary>
        private void onClickedCheckSuccess(ShopItem itemGO) {
            if (itemGO.Data.wrapper.client.category == "ship") {
                var message = new MessageBoxWindow.Params {
                    okButtonLocale = null,
                    buttonType = MessageBoxWindow.ButtonsType.OkCancel,
                    titleType = MessageBoxWindow.TitleType.error,
                    pathinjections = new object[] { _techTreeModel.instance.getRefundPercent(), _techTreeModel.instance.getRefundCount() }
                };
                _messageBoxWindow = GameGUI.Windows.SimpleWarningWindow.show(GameGUI.Windows.SimpleWarningWindow.ResourceType.BuyShip, message);
                _messageBoxWindow.onOk += () => {
                    buyClick(itemGO.Data.itemId, itemGO);
                };
            } else {
                buyClick(itemGO.Data.itemId, itemGO);
            }
        }

        /// <summary>
        /// Records only the click; the purchase itself starts from onClickedCheckSuccess.
        /// </summary>
        private void onBuyButtonClick(ShopItem itemGO) {
            shopStat("buy_click", itemGO.Data.itemId, isLocked, null, Time.time - _openTime);
        }

        private void clearShopItems() {
            foreach (var item in _shopItems) {
                GameObject.Destroy(item.gameObject);
            }
            _shopItems.Clear();
        }

        /// <summary>
        /// The id may be swapped before lookup; if no product matches, nothing is bought, but
        /// yes_click is still sent with the unswapped id.
        /// </summary>
        private void buyClick(string itemId, ShopItem itemGO) {
            var item = itemById(swapItemId(itemId));
            if (item.HasValue) {
                model.purchase(item.Value, recompense => {
                    if (recompense != null) {
                        // The reward animation starts at the card's buy button, only when the
                        // purchase returns a recompense.
                        RewardBlender.load().showUI(itemGO.buyButton.transform.position, recompense);
                    }
                });
            }

            shopStat("yes_click", itemId, isLocked, null, Time.time - _openTime);
        }

        /// <summary>
        /// Linear search of items; returns the first product with the id, or null when none
        /// matches.
        /// </summary>
        private ProductWrapper? itemById(string itemId) {
            foreach (var item in items) {
                if (item.id == itemId) {
                    return item;
                }
            }
            return null;
        }

        private string swapItemId(string itemId) {
            if (swapItems != null && swapItems.ContainsKey(itemId)) {
                return swapItems[itemId];
            }
            return itemId;
        }

        #region window stuff

        private void showTitleAndItems(ProductCategory forTab) {
            _isLoadingItems = true;
            
            // The title uses the "dialog/shop" key with the lowercase category name passed to
            // localizedOrKey.
            title.text = _localization.instance.localizedOrKey("dialog/shop", forTab.ToString().ToLower());
            showItems(forTab);
        }

        #endregion

        #region eventHandlers

        /// <summary>
        /// The payload must be a bool; it locks or unlocks the carousel scroller above the
        /// container, if there is one.
        /// </summary>
        private void onlyElementInteractiveEvent(object value) {
            var carouselScroller = container.GetComponentInParent<CarouselScroller>();
            if (carouselScroller != null) {
                carouselScroller.Locked = (bool)value;
            }
        }

        /// <summary>
        /// Refetches products for the current category; StoreHelper replaces items and calls
        /// updateContent.
        /// </summary>
        private void storeUpdate(object _) {
            StoreHelper.updateStoreContent(this);
        }

        #endregion

        /// <summary>
        /// Builds one shop_funnel event with deal, step, category and the flag as 1 or 0;
        /// prev_screen and time_on_screen are added only when passed. For example, show passes a
        /// screen name and no time, so its event carries prev_screen but no time_on_screen.
        /// </summary>
        private void shopStat(string step, string dealId, bool isAvailable, string screenName = null, float? timeOnScreen = null) {
            var ev = new Stat.StatEvent(Stat.StatEventType.shop_funnel, new List<Stat.EventField>());
            ev.customFields.Add(new Stat.EventField("deal_id", Stat.EventFieldType.gd16, dealId));
            ev.customFields.Add(new Stat.EventField("step", Stat.EventFieldType.gd, step));
            ev.customFields.Add(new Stat.EventField("category", Stat.EventFieldType.gd, category.ToString()));
            ev.customFields.Add(new Stat.EventField("is_available", Stat.EventFieldType.ui8, isAvailable ? 1 : 0));

            if (screenName != null) {
                ev.customFields.Add(new Stat.EventField("prev_screen", Stat.EventFieldType.gd16, screenName));
            }

            if (timeOnScreen.HasValue) {
                ev.customFields.Add(new Stat.EventField("time_on_screen", Stat.EventFieldType.ui16, timeOnScreen.Value));
            }

            _stat.instance.sendEvent(ev, Stat.StatFieldsName.FieldGroups.shop);
        }
    }
}
