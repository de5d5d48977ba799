/*
 * Renders one store card for a StoreEntry and routes its buy, claim, cooldown and
 * subscription-info clicks to callbacks supplied by the owning ShopWindow. SetEnvironment has to
 * run before Init, because Init's updateSize and updateLocked read the owner's layout spacing and
 * availableOnly list, and OnDestroy unsubscribes from the owner. Init fills the card in a fixed
 * order: show chooses visuals by product category, then price, rewards, glow position, quest-based
 * free claiming and finally the lock state are applied. A non-claimable state that arrives while
 * canCooldown is false is parked as a deferred action. That action is replayed when canCooldown
 * turns true again, which happens each time the GUI manager reports an opened screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Data;
using Data.GameObjects;
using Game.Auxiliary;
using Game.Inventory;
using Game.Quest;
using Game.Store;
using GameGUI;
using GameGUI.Other;
using GameGUI.Widgets;
using Platform;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Store {
	/// <summary>
	/// Card view for a single StoreEntry; Data holds the entry most recently passed to Init and is
	/// read by the click handlers, show and the quest/lock updates.
	/// </summary>
	public class ShopItem : GUIView, ILockableView, ICarouselItem<StoreEntry>, IDisposable {
		const string LOG_TAG = "ShopWindow";
		/// <summary>
		/// Formatted with the item id and a field, e.g. itemId "x" and "name" give
		/// "dialog/shop/item/x/name".
		/// </summary>
		const string SHOP_LOCALE_PATH = "dialog/shop/item/{0}/{1}";
		/// <summary>
		/// Every DropChance row created by updateChances gets this name, so the next refresh can
		/// pick those rows out by name when clearing the chances list.
		/// </summary>
		const string itemName = "Clone";

		[SerializeField] TMPro.TextMeshProUGUI _nameText;
		[SerializeField] Text _timerText;
		[SerializeField] TMPro.TextMeshProUGUI _descriptionText;
		[SerializeField] private Image _background;
		[SerializeField] private Image _backgroundGlow;
		[SerializeField] private Image _frame;
		[SerializeField] private Image _headerBack;
		[SerializeField] Image _image;
		[SerializeField] Image _rarityImage;
		[SerializeField] Image _glowImage;
		[SerializeField] Image _freeSplash;
		[SerializeField] GameObject _descriptionContainer;
		[SerializeField] GameObject _chancesContainer;
		[SerializeField] DropChance _chancePrefab;
		[SerializeField] VerticalLayoutGroup _chances;
		[SerializeField] HeroPortrait _heroPortrait;

		[SerializeField] GearBooster _gearBooster;

		[SerializeField] GameObject _heroExpObj;
		[SerializeField] TMPro.TextMeshProUGUI _heroExpText;

		[SerializeField] ShipSubCategoryInfo _shipInfo;

		[SerializeField] GameObject _subscriptionPanel;

		[SerializeField] GameObject _subscriptionDescription;
		[SerializeField] private TMPro.TextMeshProUGUI _subscriptionReady;
		[SerializeField] GameObject _subscriptionSpace;

		/// <summary>
		/// Stays null until lockMe runs for the first time; later locks reuse the same container.
		/// </summary>
		public LockableContainer locker { get; private set; }

		public RewardPanel content;
		public LayoutElement space;
		public PayElement buyButton;
		public Button claimButton;
		public Button cooldownButton;
		public Button subscriptionInfoButton;

		public TimerRound _timer;
		/// <summary>
		/// Starts true, so non-claimable updates made before any claim are applied at once instead
		/// of being deferred.
		/// </summary>
		private bool _canCooldown = true;

		[NonSerialized]
		public string questForFree;

		/// <summary>
		/// Holds at most one pending toggleClaimable call; a newer deferral overwrites an older
		/// one.
		/// </summary>
		private Action _deferredCooldownState;

		public bool canCooldown {
			get => _canCooldown;
			// Setting true runs the pending action and then clears it. The replayed
			// toggleClaimable sees canCooldown already true, so it does not defer again.
			set {
				_canCooldown = value;
				if (value && _deferredCooldownState != null) {
					_deferredCooldownState();
					_deferredCooldownState = null;
				}
			}
		}
		/// <summary>
		/// Localized format read from _timerText in Awake; its {0} receives the formatted remaining
		/// time in setTimerData.
		/// </summary>
		string _timerFormat;

		/// <summary>
		/// Created on the first clan hero-experience card and reused on later refreshes.
		/// </summary>
		HeroPortraitExperience _portraitExperiencePrefab;

		ShopWindow _owner;
		Action<ShopItem> _onClaimButtonClick;
		Action<ShopItem> _onClickedCheckSuccess;
		Action<ShopItem> _onBuyButtonClick;

		LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
		LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();
		LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();
		LazyInjection<IPlayerState> _playerState = new LazyInjection<IPlayerState>();
		LazyInjection<ISimpleLibrary<Booster>> _boosterLibrary = new LazyInjection<ISimpleLibrary<Booster>>();
		LazyInjection<IGOHeroFactory> _goHeroFactory = new LazyInjection<IGOHeroFactory>();
		LazyInjection<Game.TechTree.ITechTreeModel> _techTreeModel = new LazyInjection<Game.TechTree.ITechTreeModel>();
		private readonly LazyInjection<IQuestsModel> _questModel = new LazyInjection<IQuestsModel>();

		/// <summary>
		/// Default layout values captured in Awake; both updateLayout overloads restore them, so a
		/// reused card can switch back from a multi-pack or custom image layout.
		/// </summary>
		Vector2 _originImageSize;
		Vector2 _originImageAnchoredPosition;
		float _originDescriptionPreferredHeight;
		Vector2 _originDescriptionOffsetMax;
		Vector2 _originBackOffsetMax;
		float _originLayoutPreferredWidth;

		public StoreEntry Data { get; set; }

		public RectTransform Rect => (RectTransform)transform;

		ParticleAnimator _effect;

		private GameGraphics.Quality _quality;

		private Button _debugCancelButton;

		/// <summary>
		/// Reads the timer format before any code writes to _timerText, and subscribes to
		/// screen-open and quest-change events that OnDestroy removes again.
		/// </summary>
		protected override void Awake() {
			base.Awake();

			_quality = TheGame.ioc.getClass<GameGraphics.IQualityManager>().quality;
			_timerText.color = GUIConstant.ColorAttention;
			_chancePrefab.gameObject.SetActive(false);
			_timerFormat = localization.translate(_timerText).text;
			guiManager.instance.onAfterScreenOpened += setCooldownable;
			_originImageSize = _image.rectTransform.sizeDelta;
			_originImageAnchoredPosition = _image.rectTransform.anchoredPosition;

			_originDescriptionPreferredHeight = _descriptionContainer.GetComponent<LayoutElement>().preferredHeight;
			_originDescriptionOffsetMax = _descriptionText.rectTransform.offsetMax;
			var back = SceneUtils.findChild<RectTransform>(_descriptionContainer, "Back");
			_originBackOffsetMax = back.offsetMax;
			var dummyLayout = GetComponent<LayoutElement>();
			_originLayoutPreferredWidth = dummyLayout.preferredWidth;

			_questModel.instance.onQuestsChanged += updateClaimableByQuests;

			// A child named CancelSubscribe must exist; FindChild returns null otherwise and the
			// GetComponent call would throw.
			_debugCancelButton = transform.FindChild("CancelSubscribe").GetComponent<Button>();
			_debugCancelButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Assumes SetEnvironment has run, since it unsubscribes from _owner.
		/// </summary>
		protected override void OnDestroy() {
			guiManager.instance.onAfterScreenOpened -= setCooldownable;
			_questModel.instance.onQuestsChanged -= updateClaimableByQuests;
			_owner.availableOnlyUpdated -= updateLocked;

			clearEffect();

			claimButton.onClick.RemoveAllListeners();
			buyButton.button.onClick.RemoveAllListeners();

			base.OnDestroy();
		}

		/// <summary>
		/// Each call adds the button listeners and the availableOnly subscription again, so calling
		/// it twice makes a single click fire each callback twice.
		/// </summary>
		public void SetEnvironment(ShopWindow owner, Action<ShopItem> onClaimButtonClick, Action<ShopItem> onClickedCheckSuccess, Action<ShopItem> onBuyButtonClick) {
			_owner = owner;
			_owner.availableOnlyUpdated += updateLocked;
			_onClaimButtonClick = onClaimButtonClick;
			_onClickedCheckSuccess = onClickedCheckSuccess;
			_onBuyButtonClick = onBuyButtonClick;
			claimButton.onClick.AddListener(() => {
				if (_onClaimButtonClick != null)
					_onClaimButtonClick(this);
			});
			// This is a single delegate assignment rather than an added listener, so it replaces
			// any earlier handler on the pay element.
			buyButton.onClickedCheckSuccess = () => {
				if (_onClickedCheckSuccess != null)
					_onClickedCheckSuccess(this);
			};
			buyButton.button.onClick.AddListener(() => {
				if (_onBuyButtonClick != null) {
					_onBuyButtonClick(this);
				}
			});

			// Opens SubscriptionWindow and routes its buy click to onOKSubscribeMessage, which
			// fires the same check-success callback as the buy button.
			subscriptionInfoButton.onClick.AddListener(() => {
				string formatedPrice = Data.wrapper.product.formatedPrice;
				var window = guiManager.instance.loadWindow<SubscriptionWindow>();
				window.onBuyClick += onOKSubscribeMessage;
				window.show(Data.wrapper.subscription.id, formatedPrice);
			});


		}

		void onOKSubscribeMessage() {
			if (_onClickedCheckSuccess != null)
				_onClickedCheckSuccess(this);
		}

		/// <summary>
		/// Data is assigned first because show, updateSize and setPrice all read it. The GameObject
		/// name is set before updateLocked, which looks that name up in the owner's availableOnly
		/// list. updateLocked comes last because it depends on the claim button state and the price
		/// set earlier.
		/// </summary>
		public void Init(StoreEntry data) {
			Data = data;

			unlockMe();
			show(data.itemId, data.wrapper, data.category);
			updateSize();

			questForFree = data.wrapper.questForFree;

			setPrice(Data.wrapper.product.formatedPrice, Data.wrapper.price, Data.wrapper.isSubscription);

            // Rewards are null when the wrapper has no pack. Subscriptions show their subscription
            // product's rewards; other packs show the pack items.
            RecompenseHelper recompenseHelper = Data.wrapper.pack == null
                ? null
                : (Data.wrapper.isSubscription ? Data.wrapper.subscription.subscriptionProduct.rewards : Data.wrapper.pack.items);

			setRewards(recompenseHelper, Data.wrapper.booster);

			name = Data.itemId;
			moveGlow(Data.wrapper.glow_pos);

			updateClaimableByQuests();
			updateLocked();
		}

		/// <summary>
		/// A width_multi of 1 or less keeps the base width captured in Awake.
		/// </summary>
		void updateSize() {
			space.flexibleHeight = 1;
			var spanned = Data.wrapper.client.width_multi;
			var dummyLayout = GetComponent<LayoutElement>();
			// A card spanning several columns also covers the gaps between them, e.g. width_multi
			// 2, preferred width 400 and spacing 20 gives 2*400 + 20*1 = 820. This multiplies the
			// width stored in Awake, not the current preferred width.
			dummyLayout.preferredWidth = spanned > 1 ? spanned * _originLayoutPreferredWidth + _owner.layoutSpacing * (spanned - 1) : _originLayoutPreferredWidth;
		}

		/// <summary>
		/// A cash price string takes precedence. Subscriptions get an empty money string and have
		/// no in-game price. Otherwise the in-game price is used, and if neither exists an error is
		/// logged and the button stays in its reInit state. updateLocked then treats that card as
		/// unpayable.
		/// </summary>
		void setPrice(string cashPrice, RecompenseHelper price, bool isSubscribe) {
			buyButton.reInit();
			if (!string.IsNullOrEmpty(cashPrice) || isSubscribe) {
				buyButton.requiredMoney = isSubscribe ? string.Empty : cashPrice;
			} else if (price != null) {
				buyButton.required = price;
			} else {
				TheGame.ioc.getClass<ILog>().LogErrorFormat(LOG_TAG, "can't show price for '{0}'!", name);
			}
		}

		void setRewards(RecompenseHelper content, Booster booster) {
			this.content.setRewards(content);
			// The reward panel is hidden when the rewards carry nothing to show.
			this.content.gameObject.SetActive(!Game.Auxiliary.RecompenseHelperInfo.getInfo(content).isEmpty);
		}

		/// <summary>
		/// Runs from Init and on every quest change. Subscriptions are skipped because show drives
		/// their timer and claim button.
		/// </summary>
		void updateClaimableByQuests() {
			if (Data.wrapper.isSubscription) {
				return;
			}
			_timerText.gameObject.SetActive(false);
			if (string.IsNullOrEmpty(questForFree))
				return;
			var doned = false;
			GOPlayerQuest currentQuest;
			// The card counts as done only when the quest is among the current quests with status
			// finished.
			if (_playerState.instance.state.quests.current.TryGetValue(questForFree, out currentQuest))
				doned = currentQuest.status == global::Data.GameObjects.QuestStatus.finished;
			var stopTime = 0L;
			GOPlayerCooldownQuest cooldownQuest;
			// Stop time is the cooldown start plus its duration, e.g. cooldown_at 1000 and
			// duration 3600 give 4600. It stays 0 when the quest is not on cooldown, and
			// setTimerData treats 0 as "no timer".
			if (_playerState.instance.state.quests.on_cooldown.TryGetValue(questForFree, out cooldownQuest))
				stopTime = cooldownQuest.cooldown_at + cooldownQuest.cooldown_duration;
			toggleClaimable(doned, stopTime);
		}

		/// <summary>
		/// Locks the buy area when the owner's availableOnly filter excludes this card or when the
		/// card has no price. A locked card also raises the owner's isLocked flag.
		/// </summary>
		void updateLocked() {
			// A card whose claim button is visible is never locked.
			if (claimButton == null || claimButton.gameObject.activeSelf) {
				return;
			}
			// A null availableOnly list means no filter, so every card counts as found.
			var found = _owner.availableOnly == null || _owner.availableOnly.Contains(name);
			var cantPay = buyButton.required == null && string.IsNullOrEmpty(buyButton.requiredMoney) && !Data.wrapper.isSubscription;
			if (!found || cantPay) {
				lockMe(_localization.instance.localizedOrKey("dialog/general/button/unavailable"), LockReason.Error);
				_owner.isLocked = true;
			} else
				unlockMe();
		}

		public void Clear() { }

		public void Dispose() { }

		/// <summary>
		/// Resets all optional elements to a default state, then the category switch enables only
		/// what the category needs. The particle effect is keyed by Data.itemId rather than the
		/// itemId parameter, so Data must already be set.
		/// </summary>
		public  void show(string itemId, ProductWrapper wrapper, ProductCategory category) {
			if (_quality != GameGraphics.Quality.Low) {
				clearEffect();
				_effect = GameGUI.GUIUtils.applyBundledEffect(_resourceManager.instance, _image.transform, "Shop/Effects", Data.itemId);
			}
			_background.color = GUIConstant.settings.miscellaniosColors.windowContentBackColor;
			_backgroundGlow.color = GUIConstant.settings.miscellaniosColors.windowContentGlowColor;
			_headerBack.color = GUIConstant.HeadersColors[1];
			_shipInfo.Clear();

			_image.gameObject.SetActive(true);
			_freeSplash.gameObject.SetActive(false);
			claimButton.gameObject.SetActive(false);
			_subscriptionPanel.gameObject.SetActive(false);
			buyButton.transform.parent.gameObject.SetActive(true);
			subscriptionInfoButton.gameObject.SetActive(false);
			cooldownButton.gameObject.SetActive(false);
			_subscriptionDescription.gameObject.SetActive(false);
			_subscriptionSpace.gameObject.SetActive(false);
			// This local name shadows the component's name; the card's GameObject name is set in
			// Init instead.
			string name, description = string.Empty;
			switch (category) {
				case ProductCategory.heroes:
					name = _localization.instance.localizedOrKey(LocPath.Item.Name(ItemType.booster, itemId));
					var discountRate = wrapper.discountRate;
					// A nonzero rate shows the splash label, e.g. 20 gives "20%\nOFF!".
					if (discountRate != 0) {
						_freeSplash.color = GUIConstant.ColorAction;
						_freeSplash.GetComponentInChildren<Text>().text = $"{discountRate}%\nOFF!";
						_freeSplash.gameObject.SetActive(true);
					} else
						_freeSplash.gameObject.SetActive(false);
					updateChances(wrapper);
					_image.sprite = GUIUtils.getBundledSprite(_resourceManager.instance, "Shop", itemId);
					_chancesContainer.SetActive(true);
					_heroPortrait.gameObject.SetActive(false);
					_rarityImage.gameObject.SetActive(false);
					_gearBooster.gameObject.SetActive(false);
					_heroExpObj.gameObject.SetActive(false);
					_shipInfo.gameObject.SetActive(false);
					// An id containing "_pack" switches to the multi-pack layout and also loads a
					// description.
					updateLayout(itemId.Contains("_pack"));
					if (itemId.Contains("_pack"))
						description = _localization.instance.localizedOrKey(LocPath.Item.Description(ItemType.booster, itemId));
					break;
				case ProductCategory.premium:
				case ProductCategory.gold:
				case ProductCategory.tech_points:
				case ProductCategory.subscription:
					var locKey = string.Format(SHOP_LOCALE_PATH, itemId, "name");
					name = _localization.instance.localizedOrKey(locKey);
					_subscriptionSpace.gameObject.SetActive(true);
					_image.sprite = GUIUtils.getBundledSprite(_resourceManager.instance, "Shop",
						string.IsNullOrEmpty(wrapper.client.img_id) ? itemId : wrapper.client.img_id);
					// The wrapper's own image size and position are used when present, otherwise
					// the Awake defaults.
					updateLayout(Data.wrapper);
					_chancesContainer.SetActive(false);
					_descriptionContainer.SetActive(true);
					_heroPortrait.gameObject.SetActive(false);
					_rarityImage.gameObject.SetActive(false);
					_gearBooster.gameObject.SetActive(false);
					_heroExpObj.gameObject.SetActive(false);
					_shipInfo.gameObject.SetActive(false);
					// One-time offers use a separate palette and their own splash label.
					if (wrapper.oneTime) {
						_background.color = GUIConstant.settings.miscellaniosColors.windowContentOneTimeBackColor;
						_backgroundGlow.color = GUIConstant.settings.miscellaniosColors.windowContentOneTimeGlowColor;
						_headerBack.color = GUIConstant.HeadersColors[3];
						var text = _freeSplash.GetComponentInChildren<Text>();
						text.text = "ONE-TIME\nOFFER!";
						text.fontSize = 45;
						text.lineSpacing = 1f;
						_freeSplash.color = GUIConstant.ColorAction;
						_freeSplash.rectTransform.sizeDelta = new Vector2(230, 230);
						_freeSplash.gameObject.SetActive(true);
					}

					// Header and frame colors follow the state: claimable uses the action color,
					// active but not claimable uses the info color, inactive uses the default
					// subscription color or white.
					if (wrapper.isSubscription) {
						_subscriptionDescription.gameObject.SetActive(true);
						_background.color = GUIConstant.settings.miscellaniosColors.subscriptionBackColor;
						_backgroundGlow.color = GUIConstant.settings.miscellaniosColors.subscriptionGlowColor;
						_headerBack.color = Data.wrapper.subscription.isClaimable
							? GUIConstant.ColorAction
							: Data.wrapper.subscription.isActive ? GUIConstant.ColorInfo
								: GUIConstant.settings.miscellaniosColors.subscriptionHeaderColor;
						_frame.color = Data.wrapper.subscription.isClaimable
							? GUIConstant.ColorAction
							: Data.wrapper.subscription.isActive ? GUIConstant.ColorInfo : Color.white;
						var content = _subscriptionPanel.GetComponentInChildren<RewardPanel>(true);
						// Active and claimable: shows the ready text and the subscription's
						// rewards.
						if (wrapper.subscription.isActive && wrapper.subscription.isClaimable) {
							_subscriptionPanel.SetActive(true);
							_subscriptionReady.text = GetComponent<GUILocalized>().localized("ready", _subscriptionReady);

							content.setRewards(wrapper.subscription.subscription.rewards);
						}

						// Inactive: previews premium multiplied by period, e.g. 100 premium with
						// period 30 shows 3000.
						if (!wrapper.subscription.isActive) {
							_subscriptionPanel.SetActive(true);
							_subscriptionReady.text = GetComponent<GUILocalized>().localized($"{wrapper.subscription.id}_not_active", _subscriptionReady);

							var hepler = new RecompenseHelper();
							hepler.premium = wrapper.subscription.subscriptionProduct.rewards.premium * wrapper.subscription.subscriptionProduct.period;
							content.setRewards(hepler);
						}

						subscriptionInfoButton.gameObject.SetActive(!wrapper.subscription.isActive);
						// Subscriptions hide the buy area; buying goes through the info window's
						// buy click.
						buyButton.transform.parent.gameObject.SetActive(false);
						claimButton.gameObject.SetActive(wrapper.subscription.isClaimable);
						cooldownButton.gameObject.SetActive(wrapper.subscription.isActive && !wrapper.subscription.isClaimable);
						if (wrapper.subscription.isActive) {
							setTimerData(wrapper.subscription.subscription.expired_at, _localization.instance.localizedOrKey("dialog/shop/item/subscription/timer"), showDays: true);
							if (!wrapper.subscription.isClaimable) {
								var serverTime = TheGame.ioc.getClass<Server.IServerTime>();
								// Converts the next accrual time by adding serverOffset minus
								// clientOffset before starting the cooldown display.
								setCooldownData(wrapper.subscription.subscription.nextAccure + (serverTime.serverOffset - serverTime.clientOffset), 86400);
							}
						}

						// Subscription cards always end with this splash, replacing a one-time
						// splash set above.
						var text2 = _freeSplash.GetComponentInChildren<Text>(true);
						text2.text = "BEST\nDEAL!";
						text2.fontSize = 45;
						text2.lineSpacing = 1f;
						_freeSplash.color = GUIConstant.ColorAttention;
						_freeSplash.rectTransform.sizeDelta = new Vector2(230, 230);
						_freeSplash.gameObject.SetActive(true);

					}
					break;
				case ProductCategory.clan:
					_background.color = GUIConstant.settings.miscellaniosColors.clanShopBackColor;
					_backgroundGlow.color = GUIConstant.settings.miscellaniosColors.clanShopGlowColor;
					_headerBack.color = GUIConstant.HeadersColors[0];
					name = string.Empty;
					// Hero-experience rewards show a hero portrait with its rarity background
					// instead of the main image.
					if (Game.Auxiliary.RecompenseHelperInfo.getInfo(wrapper.clanProduct.item).hasHeroExperience) {
						_rarityImage.gameObject.SetActive(true);
						_descriptionContainer.SetActive(false);
						_heroExpObj.gameObject.SetActive(true);
						_rarityImage.gameObject.SetActive(true);
						_gearBooster.gameObject.SetActive(false);

						if (_portraitExperiencePrefab == null)
							_portraitExperiencePrefab = GUIUtils.dupe(HeroPortraitExperience.prefab());

						string heroID = string.Empty;
						var value = 0;
						// Only the first hero_exp entry is used; an empty dictionary leaves heroID
						// empty and value 0.
						foreach (var kv in wrapper.clanProduct.item.hero_exp) {
							heroID = kv.Key;
							value = kv.Value;
							break;
						}

						_portraitExperiencePrefab.init(_heroPortrait);
						_heroPortrait.gameObject.SetActive(true);
						PlayerHero playerHero;
						if (_playerState.instance.state.heroes.by_id.ContainsKey(heroID)) {
							playerHero = _playerState.instance.state.heroes.by_id[heroID];
						} else {
							playerHero = new PlayerHero();
							playerHero.id = heroID;
							playerHero.goHero = _goHeroFactory.instance.getHero(heroID, 0, 0, 0, null);
						}
						_heroPortrait.initFrom(playerHero);
						_rarityImage.sprite = GUIUtils.getBundledSprite(_resourceManager.instance, "ShopRarityBack",
							playerHero.goHero.Rarity.ToString().ToLower());

						_heroPortrait.toggleGear(false);

						if (playerHero.status == GOHeroStatus.on_duty ||
								playerHero.status == GOHeroStatus.recovery)
							_heroPortrait.colorize(Color.white, 0f);

						name = _localization.instance.localizedOrKey(LocPath.Hero.Name(playerHero.id));
						_heroExpText.text = value.ToString();
						_descriptionContainer.SetActive(false);
						_gearBooster.gameObject.SetActive(false);
						_image.gameObject.SetActive(false);
					} else if (Game.Auxiliary.RecompenseHelperInfo.getInfo(wrapper.clanProduct.item).hasInventory) {
						if (_portraitExperiencePrefab != null) {
							_portraitExperiencePrefab.gameObject.SetActive(false);
						}

						string boosterId = string.Empty;
						// No break here, so with several inventory entries the last one enumerated
						// is used.
						foreach (var kv in wrapper.clanProduct.item.inventory) {
							boosterId = kv.Key;
						}
						var booster = _boosterLibrary.instance.itemById(boosterId);

						// When the booster's client.imitate is set, it replaces product_id for the
						// name and description keys.
						var realId = string.IsNullOrEmpty(booster.client.imitate) ? booster.product_id : booster.client.imitate;
						_gearBooster.init(booster);
						_gearBooster.gameObject.SetActive(true);
						name = _localization.instance.localizedOrKey(LocPath.Item.Name(ItemType.booster, realId));
						description = _localization.instance.localizedOrKey(LocPath.Item.Description(ItemType.booster, realId));
						_descriptionContainer.SetActive(true);
						_heroPortrait.gameObject.SetActive(false);
						_rarityImage.gameObject.SetActive(false);
						_heroExpObj.gameObject.SetActive(false);
					}
					// Clan cards never show the main image, whichever branch ran.
					_image.gameObject.SetActive(false);
					_chancesContainer.SetActive(false);
					_shipInfo.gameObject.SetActive(false);
					break;
				case ProductCategory.ship:
					locKey = string.Format(SHOP_LOCALE_PATH, itemId, "name");
					name = _localization.instance.localizedOrKey(locKey);

					_image.gameObject.SetActive(false);
					_chancesContainer.SetActive(false);
					_descriptionContainer.SetActive(false);
					_heroPortrait.gameObject.SetActive(false);
					_rarityImage.gameObject.SetActive(false);
					_gearBooster.gameObject.SetActive(false);
					_heroExpObj.gameObject.SetActive(false);
					_shipInfo.gameObject.SetActive(true);

					// Ship cards show the buffs of the ship taken from the tech tree model.
					var shipData = _techTreeModel.instance.getShipById(itemId);
					var shipBuffs = shipData.buffs;
					_shipInfo.init(shipBuffs, itemId);
					break;
				default:
					// Any category without a case throws, so new categories need a branch here.
					throw new ArgumentOutOfRangeException();
			}

			_nameText.text = name;
			GUIUtils.updateEpicCopy(_nameText, false);

			_descriptionText.text = description;
			GUIUtils.updateEpicCopy(_descriptionText, false);

			base.show();
		}

		/// <summary>
		/// The multi-pack layout uses a fixed image size of 610x715, image y 150, description
		/// height 180 and top offsets of -20 and -8. The single layout restores every value
		/// captured in Awake.
		/// </summary>
		void updateLayout(bool isMultiplePack) {
			_glowImage.gameObject.SetActive(!isMultiplePack);
			_image.rectTransform.sizeDelta = isMultiplePack
				? new Vector2(610, 715)
				: _originImageSize;
			_descriptionContainer.SetActive(isMultiplePack);
			_chancesContainer.transform.FindChild("Title").gameObject.SetActive(!isMultiplePack);
			_image.rectTransform.anchoredPosition = isMultiplePack
				? new Vector2(_image.rectTransform.anchoredPosition.x, 150f)
				: _originImageAnchoredPosition;
			_descriptionContainer.GetComponent<LayoutElement>().preferredHeight = isMultiplePack
				? 180f
				: _originDescriptionPreferredHeight;
			_descriptionText.rectTransform.offsetMax = isMultiplePack
				? new Vector2(_descriptionText.rectTransform.offsetMax.x, -20f)
				: _originDescriptionOffsetMax;
			var back = SceneUtils.findChild<RectTransform>(_descriptionContainer, "Back");
			back.offsetMax = isMultiplePack
				? new Vector2(back.offsetMax.x, -8f)
				: _originBackOffsetMax;
		}

		/// <summary>
		/// A null image_size or image_pos falls back to the values captured in Awake.
		/// </summary>
		void updateLayout(ProductWrapper wrapper) {
			_image.rectTransform.sizeDelta = wrapper.image_size != null
				? wrapper.image_size.toVector()
				: _originImageSize;
			_image.rectTransform.anchoredPosition = wrapper.image_pos != null
				? wrapper.image_pos.toVector()
				: _originImageAnchoredPosition;
		}

		public void moveGlow(Position2D pos) {
			GUIUtils.setAnchoredPosition(_glowImage, pos);
		}

		/// <summary>
		/// A claimable state turns canCooldown off, so later non-claimable states wait until the
		/// next screen opens. In both cases the card gets the claim palette, the splash and claim
		/// button follow claimable, and the buy area shows the opposite.
		/// </summary>
		public void toggleClaimable(bool claimable, long cooldownStop) {
			if (claimable) {
				canCooldown = false;
			}
			if (!claimable && !canCooldown) {
				_deferredCooldownState = () => {
					toggleClaimable(claimable, cooldownStop);
				};
				return;
			}
			_background.color  = GUIConstant.settings.miscellaniosColors.windowContentBackClaimColor;
			_backgroundGlow.color = GUIConstant.settings.miscellaniosColors.windowContentGlowClaimColor;
			_headerBack.color = GUIConstant.HeadersColors[2];
			_freeSplash.color = GUIConstant.ColorWarning;
			_freeSplash.gameObject.SetActive(claimable);
			buyButton.transform.parent.gameObject.SetActive(!claimable);
			claimButton.gameObject.SetActive(claimable);
			setTimerData(cooldownStop, _timerFormat);
		}

		/// <summary>
		/// Stops and destroys the particle effect created in show.
		/// </summary>
		void clearEffect() {
			if (_effect != null) {
				_effect.stop();
				Destroy(_effect.gameObject);
			}
		}

		/// <summary>
		/// An end of 0 or less hides the cooldown button and the timer. Listeners are cleared
		/// before one is added, so repeated calls leave a single tooltip handler.
		/// </summary>
		void setCooldownData(long end, long duration) {
			if (end > 0) {
				_timer.showEnding(end, duration);
				cooldownButton.gameObject.SetActive(true);
				cooldownButton.onClick.RemoveAllListeners();
				cooldownButton.onClick.AddListener(
					() => {
						_timer.showTooltip();
					}
				);
			} else {
				cooldownButton.gameObject.SetActive(false);
				_timer.hide();
			}
		}

		/// <summary>
		/// A positive stop time starts an updating timer that fills timerFormat with either the day
		/// format or the long format. Zero or less removes the timer and hides the text.
		/// </summary>
		void setTimerData(long cooldownStop, string timerFormat, bool showDays = false) {
			if (cooldownStop > 0) {
				_timerText.gameObject.SetActive(true);
				_guiTimer.instance.createUpdateTimer(GUITimerSettings.fromStop(_timerText, cooldownStop).apply(time => string.Format(timerFormat, showDays ? Common.TimeFormatter.formatTimeDays((int)time.TotalSeconds) : Common.TimeFormatter.formatTimeLong(time))));
			} else {
				_guiTimer.instance.tryRemoveTimer(_timerText);
				_timerText.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The overlay is placed on the buy area's grandparent together with the card image.
		/// </summary>
		public void lockMe(string lockedText, LockReason reason) {
			locker = locker ?? new LockableContainer();
			locker.init(null, buyButton.transform.parent.gameObject);
			locker.lockMe(this, buyButton.transform.parent.transform.parent, lockedText, _image, reason);
		}

		public void unlockMe() {
			locker.unlockNotNull();
		}

		/// <summary>
		/// Strips all children and names the object Dummy, leaving an empty placeholder card.
		/// </summary>
		public void setDummy() {
			transform.destroyChildren();
			name = "Dummy";
		}

		/// <summary>
		/// Old rows are cleared first. A null description leaves the list empty. all_of entries are
		/// matched by hero column_name, one_of entries by key.
		/// </summary>
		void updateChances(ProductWrapper wrapper) {
			_chances.transform.destroyChildren(true, item => item.name == itemName);
			var description = wrapper.client.description;
			if (description == null) {
				return;
			}

			var allOf = wrapper.booster.all_of;
			var oneOf = wrapper.booster.one_of;
			if (allOf != null) {
				updateChances(description, rarityName => allOf.find(parameters => parameters.hero.hero_id.column_name == rarityName));
			} else if (oneOf != null)
				updateChances(description, rarityName => oneOf.find(pair => pair.Key == rarityName).Value);
		}

		/// <summary>
		/// A row is created only for description keys that parse as GOHeroRarity and have a
		/// non-empty amount. The amount needs at least two values, e.g. [1, 3] gives "1-3".
		/// </summary>
		void updateChances(Dictionary<string, string> description, Func<string, BoosterGenerateParameters> getAmount) {
			var rarities = new Dictionary<GOHeroRarity, DropChance>();
			foreach (var pair in description) {
				GOHeroRarity parsedRarity;
				if (!Utils.tryParseEnum(pair.Key, out parsedRarity)) {
					continue;
				}

				var parameters = getAmount(pair.Key);
				if (parameters == null) {
					continue;
				}

				var amount = parameters.amount;
				if (amount == null || amount.Count == 0) {
					continue;
				}
				var dupe = GUIUtils.dupe(_chancePrefab);
				dupe.name = itemName;
				var amountString = $"{amount[0]}-{amount[1]}";
				dupe.set(parsedRarity, amountString, pair.Value);
				dupe.gameObject.SetActive(true);
				rarities[parsedRarity] = dupe;
			}

			// Reorders rows by ascending GOHeroRarity value, whatever order the description
			// dictionary enumerated them in.
			foreach (var value in System.Enum.GetValues(typeof(GOHeroRarity))) {
				if (rarities.ContainsKey((GOHeroRarity)value)) {
					rarities[(GOHeroRarity)value].transform.SetAsLastSibling();
				}
			}
		}

		/// <summary>
		/// Called after every screen opens; re-enables cooldown updates and replays any deferred
		/// state.
		/// </summary>
		void setCooldownable() => canCooldown = true;
	}

}
