/*
 * Shows an item's price on a button and decides whether a click may go through. There are three
 * kinds of price: an in-game currency price (RecompenseHelper), a clan stash amount, or a
 * real-money string. Each setter first refreshes playerCanPay through setAffordable and then
 * redraws the price. While a real-money price is set, the other two setters refuse changes. Wealth
 * and recompense change events re-run setAffordable, which recolors the price. On a click,
 * playerHasEnoughResources either calls onClickedCheckSuccess or opens a warning for the first
 * missing resource.
 */
using System;
using System.Collections.Generic;
using Core;
using Data.GameObjects;
using Data.Server;
using Game;
using Game.Auxiliary;
using Game.Battle;
using Platform;
using Server.Auxiliary;
using UnityEngine;
using UnityEngine.UI;

namespace GameGUI
{
	public class PayElement : GUIView
	{
		[SerializeField] Text _onlyTextPrice;
		[SerializeField] Text _priceText;
		[SerializeField] Image _priceImage;
		[SerializeField][Tooltip("disabled when price is empty")] GameObject _priceImageContainer;
		[SerializeField] MultipleCurrencyContainer containerPrice;
		[SerializeField] SalePayIcon salePayIcon;
		[SerializeField] GameObject _strike;
		[SerializeField] bool imageLock;

		/// <summary>
		/// Inner-currency price. The requiredMoney setter sets it to null.
		/// </summary>
		RecompenseHelper _required;
		int _requiredClanStash;
		/// <summary>
		/// Real-money price text. While it is non-empty, the required and requiredClanStash setters
		/// log an error and keep their old values.
		/// </summary>
		string _requiredMoney;
		Text _buyText;
		bool _buttonUninteractableOnBuy;

		const string LogTag = "PayElement";
		const float IconScale = 0.75f;

		readonly LazyInjection<ILog>                _log               = new LazyInjection<ILog>();
		readonly LazyInjection<IGameModel>          _gameModel         = new LazyInjection<IGameModel>();
		readonly LazyInjection<IResourceManager>    _resourceManager   = new LazyInjection<IResourceManager>();
		readonly LazyInjection<IRecompenseAccruer>  _recompenseAccruer = new LazyInjection<IRecompenseAccruer>();

		/// <summary>
		/// Cloned copies of containerPrice, keyed by currency. They are used only for prices that
		/// have both gold and premium. showPrice rebuilds them and setAffordable recolors them.
		/// </summary>
		Dictionary<Recompense, MultipleCurrencyContainer> multipleCurrency = new Dictionary<Recompense, MultipleCurrencyContainer>();

		/// <summary>
		/// Looked up with GetComponent on every access, so it is null when the object has no
		/// Button, and callers check for that.
		/// </summary>
		public Button button { get { return GetComponent<Button>(); } }

		public RecompenseHelper required
		{
			get { return _required; }
			set
			{
				if (!String.IsNullOrEmpty(_requiredMoney))
				{
					_log.instance.LogError(LogTag, "tried to set inner currency price when real money already required!");
					return;
				}

				_required = value;

				// Affordability is computed before the redraw. For a gold-plus-premium price,
				// showPrice then overwrites playerCanPay with its own combined check.
				setAffordable();
				showPrice(_required);
			}
		}

		public int requiredClanStash
		{
			get { return _requiredClanStash; }
			set
			{
				if (!String.IsNullOrEmpty(_requiredMoney))
				{
					_log.instance.LogError(LogTag, "tried to set inner currency price when real money already required!");
					return;
				}

				_requiredClanStash = value;

				setAffordable();
				showClanStash(_requiredClanStash);
			}
		}

		public string requiredMoney
		{
			get { return _requiredMoney; }
			set
			{
				// Clears the currency price but not _requiredClanStash. showPrice gets no sprite,
				// so the string is shown as text only.
				_required = null;
				_requiredMoney = value;
				_log.instance.LogFormat(LogTag, "setting real money price '{0}'", _requiredMoney);

				setAffordable();
				showPrice(_requiredMoney, null);
			}
		}

		/// <summary>
		/// Found lazily as a child named "Text" and cached after the first lookup.
		/// </summary>
		public Text buyText
		{
			get
			{
				if (_buyText == null)
				{
					_buyText = _buyText = SceneUtils.findChildRecursive<Text>(gameObject, "Text");
				}

				return _buyText;
			}
		}

		/// <summary>
		/// When it has a value, a click also needs player.hasEffectiveHeroes(true) before it
		/// succeeds.
		/// </summary>
		public BattleType? battleType { get; set; }

		public bool playerCanPay { get; private set; }

		/// <summary>
		/// Invoked without a null check after a successful resource check, so it has to be assigned
		/// before the button can be clicked.
		/// </summary>
		public Action onClickedCheckSuccess { get; set; }

		NameChanger __elementName;
		public NameChanger elementName {
			get {
				if (__elementName == null) {
					__elementName = new NameChanger(this);
				}
				return __elementName;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			if (_priceText == null)
			{
				_priceText = SceneUtils.findChildRecursive<Text>(gameObject, "PriceText");
			}

			if (_priceImage == null)
			{
				_priceImage = SceneUtils.findChildRecursive<Image>(gameObject, "PriceImage");
			}

			// Unless imageLock is set, the icon is scaled to 0.75 and given a centered anchor and
			// pivot with zero local position, so it sits in the middle of its parent.
			if (_priceImage != null && !imageLock)
			{
				_priceImage.transform.localScale = new Vector3(IconScale, IconScale, IconScale);

				var middleAnchor = new Vector2(0.5f, 0.5f);
				_priceImage.rectTransform.anchorMin = _priceImage.rectTransform.anchorMax = middleAnchor;
				_priceImage.rectTransform.pivot = middleAnchor;
				_priceImage.transform.localPosition = Vector3.zero;
			}

			if (_priceImageContainer == null)
			{
				var trans = SceneUtils.findChildRecursive<Transform>(gameObject, "PriceImageContainer");
				if (trans != null)
				{
					_priceImageContainer = trans.gameObject;
				}
			}

			if (button != null)
			{
				// The click only triggers the callback when playerHasEnoughResources returns true.
				// Otherwise that method shows the matching warning.
				button.onClick.AddListener(() =>
				{
                    Debug.LogWarning("btnClick");
                    if (playerHasEnoughResources())
					{
                        Debug.LogWarning("playerHasEnoughResources");
                        onClickedCheckSuccess();
					}
				});
			}

			// Both subscriptions are removed in OnDestroy, so any new subscription needs a
			// matching removal there.
			_gameModel.instance.onDataChanged.addEventListener(RMPath.addUserAlias("wealth"), setAffordable);

			_recompenseAccruer.instance.onRecompenseChanged += setAffordable;

			// Prices assigned before Awake are replayed through the setters so that affordability
			// and display get computed. A real-money price takes precedence.
			if (!String.IsNullOrEmpty(_requiredMoney))
			{
				requiredMoney = _requiredMoney;
			}
			else
			{
				required = _required;
			}

			if (salePayIcon != null)
			{
				salePayIcon.gameObject.SetActive(false);
			}
		}

		void OnEnable()
		{
			refreshButton();
		}

		protected override void OnDestroy()
		{
			_gameModel.instance.onDataChanged.removeEventListener(RMPath.addUserAlias("wealth"), setAffordable);

			_recompenseAccruer.instance.onRecompenseChanged -= setAffordable;

			base.OnDestroy();
		}

		/// <summary>
		/// If real money was set, the required = null call logs an error and returns. The
		/// requiredMoney = null call then clears both fields. _requiredClanStash is left as it is.
		/// </summary>
		public void reInit()
		{
			required = null;
			requiredMoney = null;
		}

		public void refreshButton()
		{
			if (button != null)
			{
				button.interactable = true;
			}
		}

		/// <summary>
		/// Without a salePayIcon only the real price is shown. With one, the icon shows the
		/// discounted price and the main text shows the pre-discount price, struck through.
		/// crossText has to come after the setter because it only acts on non-empty text.
		/// </summary>
		public void setDiscountPrice(string realPrice, string beforeDiscountPrice)
		{
			if (salePayIcon == null)
			{
				requiredMoney = realPrice;
				return;
			}

			salePayIcon.gameObject.SetActive(true);
			salePayIcon.setPrice(realPrice);
			requiredMoney = beforeDiscountPrice;
			crossText(_priceText);
		}

		void crossText(Text textField)
		{
			if (textField != null && !String.IsNullOrEmpty(textField.text))
			{
				if (_strike != null)
				{
					_strike.SetActive(true);
				}

				textField.color = GUIConstant.settings.primaryColors.disable;
			}
		}

		/// <summary>
		/// The first positive currency wins, checked in this order: premium, gold, vip, clan,
		/// battle, autobattle, tech. For example, {gold=100, vip_points=3} shows only "100" with
		/// the gold sprite. {gold=100, premium=5} builds two cloned containers instead. If no
		/// currency is positive, the text and the icon are both hidden.
		/// </summary>
		void showPrice(RecompenseHelper newRequired)
		{
			if (newRequired == null)
			{
				showPrice(null, null);
				return;
			}

			// Old clones are destroyed on every non-null call so they don't pile up between
			// prices.
			foreach (var pair in multipleCurrency)
			{
				Destroy(pair.Value.gameObject);
			}

			multipleCurrency.Clear();

			var priceText = string.Empty;
			Sprite priceSprite = null;

			if (newRequired.premium > 0 && newRequired.gold > 0)
			{
				// This branch dereferences _priceText and _priceImageContainer without checks, so
				// it expects both to be assigned.
				_priceText.gameObject.SetActive(false);
				_priceImageContainer.SetActive(false);

				addPrice(Recompense.gold, newRequired.gold.ToString(), GUIConstant.SpriteGold);
				addPrice(Recompense.premium, newRequired.premium.ToString(), GUIConstant.SpritePremium);

				// This combined check replaces the single-currency values that the addPrice calls
				// left in playerCanPay.
				playerCanPay = _gameModel.instance.player.canPay(new RecompenseHelper { gold = newRequired.gold }) &&
				               _gameModel.instance.player.canPay(new RecompenseHelper { premium = newRequired.premium });
			}
			else if(newRequired.premium > 0)
			{
				priceText = newRequired.premium.ToString();
				priceSprite = GUIConstant.SpritePremium;
			}
			else if (newRequired.gold > 0)
			{
				priceText = newRequired.gold.ToString();
				priceSprite = GUIConstant.SpriteGold;
			}
			else if (newRequired.vip_points > 0)
			{
				priceText = newRequired.vip_points.ToString();
				priceSprite = GUIConstant.SpriteVip;
			}
			else if (newRequired.clan_points > 0)
			{
				priceText = newRequired.clan_points.ToString();
				priceSprite = GUIConstant.SpriteClanPoints;
			}
			else if (newRequired.battle_points > 0)
			{
				priceText = newRequired.battle_points.ToString();
				priceSprite = GUIConstant.SpriteBattlePoints;
			}
			else if (newRequired.autobattle_points > 0)
			{
				priceText = newRequired.autobattle_points.ToString();
				priceSprite = GUIConstant.SpriteAutoBattlePoints;
			}
			else if (newRequired.tech_points > 0)
			{
				priceText = newRequired.tech_points.ToString();
				priceSprite = GUIConstant.SpriteTechPoints;
			}

			// In the two-currency case the text is empty and the sprite is null, so this call
			// keeps the single-price text and icon hidden.
			showPrice(priceText, priceSprite);
		}

		/// <summary>
		/// Adds one clone per currency and ignores a type already present. The clone's width is
		/// text width plus icon width minus 20. The text is parsed back with int.Parse, so it must
		/// be an integer string. The clone turns red when the player can't pay that currency on its
		/// own.
		/// </summary>
		void addPrice(Recompense priceType, string priceText, Sprite priceSprite)
		{
			if (!multipleCurrency.ContainsKey(priceType))
			{
				var element = Instantiate(containerPrice.gameObject, transform);
				var priceContainer = element.GetComponent<MultipleCurrencyContainer>();

				priceContainer.gameObject.SetActive(true);
				priceContainer.priceImage.gameObject.SetActive(true);
				priceContainer.priceImage.sprite = priceSprite;

				priceContainer.priceText.gameObject.SetActive(true);
				priceContainer.priceText.text = priceText;

				if (priceContainer.layoutElement != null)
				{
					priceContainer.layoutElement.preferredWidth = priceContainer.priceText.preferredWidth + 
					                                                priceContainer.priceImage.preferredWidth - 20;
				}

				if (priceType == Recompense.gold)
				{
					playerCanPay = _gameModel.instance.player.canPay(new RecompenseHelper { gold = int.Parse(priceText) });
				}

				if (priceType == Recompense.premium)
				{
					playerCanPay = _gameModel.instance.player.canPay(new RecompenseHelper { premium = int.Parse(priceText) });
				}

				priceContainer.priceText.color = (playerCanPay ? Color.white : Color.red);

				multipleCurrency.Add(priceType, priceContainer);
			}
		}

		void showClanStash(int value)
		{
			showPrice(value.ToString(), GUIConstant.SpriteClanPoints);
		}

		/// <summary>
		/// Empty text hides _priceText. A null sprite hides the icon and its container.
		/// _onlyTextPrice is only ever switched on here, and only when there is text but no sprite,
		/// as with real-money prices.
		/// </summary>
		void showPrice(string priceText, Sprite priceSprite)
		{
			if (_priceText != null)
			{
				_priceText.text = priceText;
				_priceText.gameObject.SetActive(!string.IsNullOrEmpty(priceText));
			}

			if (priceSprite == null && !string.IsNullOrEmpty(priceText) && _onlyTextPrice != null)
			{
				_onlyTextPrice.gameObject.SetActive(true);
				_onlyTextPrice.text = priceText;
			}

			if (_priceImageContainer != null)
			{
				_priceImageContainer.SetActive(priceSprite != null);
			}

			if(_priceImage != null)
			{
				_priceImage.sprite = priceSprite;
				_priceImage.gameObject.SetActive(priceSprite != null);
			}
		}

		/// <summary>
		/// Returns true only when playerCanPay is set and either battleType is null or the player
		/// has effective heroes. If the player can pay but has no effective heroes, it returns
		/// false with no warning. Otherwise the first missing resource picks the warning.
		/// </summary>
		bool playerHasEnoughResources()
		{
			if (playerCanPay)
			{
				//сравниваем с null, т.к. boolean нельзя
				if (battleType == null || _gameModel.instance.player.hasEffectiveHeroes(true))
				{
					if (button != null && _buttonUninteractableOnBuy)
					{
						button.interactable = false;
					}

					return true;
				}
			}
			else if (requiredClanStash > 0)
			{
				Windows.SimpleWarningWindow.show(Windows.SimpleWarningWindow.ResourceType.NoStashPoints);
			}
			else if (required.gold > 0 && required.premium > 0)
			{
				// Traced for gold plus premium: premium unaffordable gives NoCurrency, premium
				// affordable but gold not gives NoGold, and both affordable on their own gives
				// NoPremium.
				var res = _gameModel.instance.player.canPay(new RecompenseHelper { premium = required.premium }) ? 
						  _gameModel.instance.player.canPay(new RecompenseHelper { gold = required.gold }) ?
						  Windows.SimpleWarningWindow.ResourceType.NoPremium : Windows.SimpleWarningWindow.ResourceType.NoGold : 
						  Windows.SimpleWarningWindow.ResourceType.NoCurrency;

				Windows.SimpleWarningWindow.show(res);
			}
			else if (required.gold > 0)
			{
				Windows.SimpleWarningWindow.show(Windows.SimpleWarningWindow.ResourceType.NoGold);
			}
			else if (required.premium > 0)
			{
				Windows.SimpleWarningWindow.show(Windows.SimpleWarningWindow.ResourceType.NoPremium);
			}
			else if (required.vip_points > 0)
			{
				Windows.SimpleWarningWindow.show(Windows.SimpleWarningWindow.ResourceType.NoVIP);
			}
			else if (required.battle_points > 0)
			{
				Windows.SimpleWarningWindow.show(Windows.SimpleWarningWindow.ResourceType.NoBattlePoints);
			}
			else if (required.autobattle_points > 0)
			{
				AutobattleBuyHelper.showDialog();
			}
			else if (required.clan_points > 0)
			{
				Windows.SimpleWarningWindow.show(Windows.SimpleWarningWindow.ResourceType.NoClanPoints);
			}
			else if (required.tech_points > 0)
			{
				Windows.SimpleWarningWindow.show(Windows.SimpleWarningWindow.ResourceType.NoTechPoints);
			}
			else
			{
				_log.instance.LogError(LogTag, "don't know what to do with this required resource");
			}

			return false;
		}

		/// <summary>
		/// Single-argument overload used as the wealth data-change listener. It forwards to the
		/// two-argument version.
		/// </summary>
		void setAffordable(object dummy)
		{
			setAffordable(null, null);
		}

		void setAffordable(object dummy = null, object dummy2 = null)
		{
			// Base result for the currency price. The two-currency branch keeps it and only
			// recolors each clone. A positive clan stash replaces it with clanCanPay.
			playerCanPay = _gameModel.instance.player.canPay(required);

			if (required != null && required.gold > 0 && required.premium > 0)
			{
				if (multipleCurrency.ContainsKey(Recompense.gold))
				{
					var goldCanPay = _gameModel.instance.player.canPay(new RecompenseHelper { gold = required.gold });
					multipleCurrency[Recompense.gold].priceText.color = goldCanPay ? Color.white : Color.red;
				}

				if (multipleCurrency.ContainsKey(Recompense.premium))
				{
					var premiumCanPay = _gameModel.instance.player.canPay(new RecompenseHelper { premium = required.premium });
					multipleCurrency[Recompense.premium].priceText.color = premiumCanPay ? Color.white : Color.red;
				}
			}
            else if (requiredClanStash > 0)
			{
				playerCanPay = _gameModel.instance.player.clanCanPay(requiredClanStash);
				if (_priceText != null)
				{
					_priceText.color = playerCanPay ? Color.white : Color.red;
				}
			}

			else if (_priceText != null)
			{
				_priceText.color = playerCanPay ? Color.white : Color.red;
			}

			// Passes the final affordability to elementName.
			elementName.appendAffordable(playerCanPay);
		}

	}
}
