/*
 * Watches for a current offer and presents it, with a clickable icon on the stats panel and an
 * offer window that opens on its own once. The base watcher's hooks drive it: needUpdates hides
 * everything when the model has no offer, momentCame keeps the icon in sync and reports true when
 * the game is idle and the offer differs from the one saved as seen, and onMomentCame auto-opens
 * the window. Opening a window asks a fresh StoreScreenModel for the offer's product
 * asynchronously, fills the window only if it is still the current one, and sends shop funnel
 * stats for opens, clicks and closes.
 */
using Common;
using Core;
using Data.GameObjects;
using Game.Stat;
using Game.Store;
using Platform;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Game.Offers
{
	public class OffersWaiter : GameModeWatcherInstance
	{
		private const string LogTag = "OffersController";

		private readonly IPlayerState _playerState;

		private readonly IOfferModel _offerModel;

		private readonly GameGUI.IGUIManager _guiManager;

		private readonly GameGUI.IGUILoader _guiLoader;

		private readonly ILog _log;

		/// <summary>
		/// Resolved on first use of .instance, so the stat service is only looked up when the first
		/// event is sent.
		/// </summary>
		private readonly LazyInjection<IStat> _stat = new LazyInjection<IStat>();

		private GameGUI.OfferIcon _offerIcon;

		private GameGUI.OfferWindow _offerWindow;

		/// <summary>
		/// Start time of the current window, used to compute time_on_screen; it is reset when a
		/// window is actually filled and shown.
		/// </summary>
		private float _offerWindowOpenTime = Time.time;

		public override int order
		{
			get
			{
				return 6;
			}
		}

		public OffersWaiter(IGameModeWatcher _gameModeWatcher, IPlayerState _playerState, IOfferModel _offerModel, GameGUI.IGUIManager _guiManager, GameGUI.IGUILoader _guiLoader, ILog _log)
			: base(_gameModeWatcher)
		{
			this._playerState = _playerState;
			this._offerModel = _offerModel;
			this._guiManager = _guiManager;
			this._guiLoader = _guiLoader;
			this._log = _log;
			// Re-runs init whenever the offer list changes; Dispose removes this handler, so the
			// two must stay paired.
			_offerModel.onOffersChanged += init;
			init();
		}

		public override void Dispose()
		{
			_offerModel.onOffersChanged -= init;
			SceneUtils.disableDestroy(ref _offerIcon);
			closeOfferWindow();
			base.Dispose();
		}

		protected override bool needUpdates()
		{
			OfferData offerData = _offerModel.getOfferData();
			if (offerData == null)
			{
				toggleOfferIconShown(false);
				closeOfferWindow();
				return false;
			}
			return true;
		}

		protected override bool momentCame()
		{
			OfferData offerData = _offerModel.getOfferData();
			toggleOfferIconShown(offerData != null);
			// Comparing against userSeenOffer stops the same offer from auto-opening again,
			// because the window sets userSeenOffer once it is shown.
			return _gameModeWatcher.idleMoment() && !OfferSaveData.fromOfferData(offerData).equals(_offerModel.userSeenOffer);
		}

		protected override void onMomentCame()
		{
			showCurrentOfferWindow(true);
		}

		private void toggleOfferIconShown(bool momentCame)
		{
			if (!momentCame)
			{
				if (_offerIcon != null)
				{
					_offerIcon.hide();
				}
				return;
			}
			OfferData offerData = _offerModel.getOfferData();
			if (offerData == null)
			{
				if (_offerIcon != null)
				{
					_offerIcon.hide();
				}
				return;
			}
			if (_offerIcon == null)
			{
				// The icon is created once and reused; later calls only show or hide it.
				_offerIcon = _guiLoader.loadWidget<GameGUI.OfferIcon>(SceneObjects.StatsPanel.instance.offers, false);
				_offerIcon.transform.SetAsFirstSibling();
				// A click opens the window as a manual open, so it is logged as "offer_open"
				// rather than "offer_auto_open".
				_offerIcon.onClick += delegate
				{
					showCurrentOfferWindow(false);
				};
			}
			_offerIcon.show(offerData.client.icon, offerData.ends_at);
		}

		private void showCurrentOfferWindow(bool isAutoOpen)
		{
			if (_offerWindow != null)
			{
				_log.LogError(LogTag, "offer window already loaded!!!");
				return;
			}
			OfferData offerData = _offerModel.getOfferData();
			if (offerData == null)
			{
				_log.LogError(LogTag, "offer data is null!!!");
				return;
			}
			if (string.IsNullOrEmpty(offerData.product_id))
			{
				_log.LogError(LogTag, "no product_id in offer data!!!");
				return;
			}
			StoreScreenModel storeScreenModel = IoCHelper.instantiate<StoreScreenModel>();
			_offerWindow = _guiManager.loadWindow<GameGUI.OfferWindow>();
			// Captured so the close handler clears the field only if it still points to this
			// window and not to a newer one opened since.
			GameGUI.OfferWindow offerWindow = _offerWindow;
			_offerWindow.onClosed += delegate
			{
				storeScreenModel.Dispose();
				if (_offerWindow == offerWindow)
				{
					_offerWindow = null;
				}
			};
			// The product list arrives later, so the callback re-checks that the offer window is
			// still the top window before filling it, and closes it otherwise.
			storeScreenModel.getOffer(offerData, delegate(IList<ProductWrapper> products)
			{
				ProductWrapper? offerWrapper = default(ProductWrapper?);
				for (int i = 0; i < products.Count; i++)
				{
					if (products[i].productId == offerData.product_id)
					{
						offerWrapper = products[i];
						break;
					}
				}
				if (!offerWrapper.HasValue)
				{
					_log.LogError(LogTag, "failed to obtain offer product!!!");
					closeOfferWindow();
				}
				else if (_guiManager.currentWindow != _offerWindow)
				{
					_log.LogError(LogTag, "failed to show offer window in time, another window opened");
					closeOfferWindow();
				}
				else
				{
					_offerWindow.buyButton.button.onClick.AddListener(delegate
					{
						// Logged on every tap of the buy button, before any check; the purchase
						// itself only starts in onClickedCheckSuccess.
						offerStat("buy_click", offerWrapper.Value.id, offerWrapper.Value.itemIdent, !_offerWindow.isLocked, Time.time - _offerWindowOpenTime);
					});
					_offerWindow.buyButton.onClickedCheckSuccess = delegate
					{
						storeScreenModel.purchase(offerWrapper.Value, null);
						offerStat("yes_click", offerWrapper.Value.id, offerWrapper.Value.itemIdent, !_offerWindow.isLocked, Time.time - _offerWindowOpenTime);
					};
					_offerWindowOpenTime = Time.time;
					_offerWindow.onClosed += delegate
					{
						offerStat("offer_closed", offerWrapper.Value.id, offerWrapper.Value.itemIdent, !offerWindow.isLocked, Time.time - _offerWindowOpenTime);
					};
					string formatedPrice = offerWrapper.Value.product.formatedPrice;
					string beforeDiscountFormatedPrice = getBeforeDiscountFormatedPrice(formatedPrice, offerWrapper.Value.product.price, offerWrapper.Value.offer.client.discount_rate);
					_offerWindow.show(false, offerWrapper.Value.offer, formatedPrice, beforeDiscountFormatedPrice);
					offerStat((!isAutoOpen) ? "offer_open" : "offer_auto_open", offerWrapper.Value.id, offerWrapper.Value.itemIdent, !_offerWindow.isLocked);
					// Marks this offer as seen so momentCame no longer returns true for it.
					_offerModel.userSeenOffer = OfferSaveData.fromOfferData(offerWrapper.Value.offer);
				}
			}, null);
		}

		/// <summary>
		/// Rebuilds the price before the discount by replacing the number inside the store's
		/// formatted price. Example: formatedPrice "$4.99", price 4990000, discountRate 50 gives
		/// 4.99 * 100 / 50 = 9.98, which simplifyCurrency then adjusts before it is formatted and
		/// put in place of "4.99".
		/// </summary>
		private string getBeforeDiscountFormatedPrice(string formatedPrice, float price, int discountRate)
		{
			// A rate of 100 would divide by zero below, and a rate of zero or less has no earlier
			// price, so both return null and the window gets no old price.
			if (string.IsNullOrEmpty(formatedPrice) || discountRate <= 0 || discountRate >= 100)
			{
				return null;
			}
			Regex regex = new Regex("\\d+.*\\d+|\\d+");
			MatchCollection matchCollection = regex.Matches(formatedPrice);
			// Exactly one numeric run must be found, or the replacement would be ambiguous.
			if (matchCollection.Count != 1)
			{
				return null;
			}
			price /= 1000000f;
			float value = price * 100f / (float)(100 - discountRate);
			value = Utils.simplifyCurrency(value);
			CultureInfo provider = new CultureInfo(PlatformStuff.getCurrentCultureCode());
			string text = string.Format(provider, "{0:N}", value);
			return formatedPrice.Replace(matchCollection[0].Value, text);
		}

		private void closeOfferWindow()
		{
			if (_offerWindow != null)
			{
				_offerWindow.close(true, true);
				_offerWindow = null;
			}
		}

		/// <summary>
		/// time_on_screen is added only when a duration is passed; the open events leave it out.
		/// </summary>
		private void offerStat(string step, string offerId, string offerIdent, bool isAvailable, float? timeOnScreen = default(float?))
		{
			StatEvent statEvent = new StatEvent(StatEventType.shop_funnel, new List<EventField>());
			statEvent.customFields.Add(new EventField("deal_id", EventFieldType.gd16, offerId));
			statEvent.customFields.Add(new EventField("offer_ident", EventFieldType.s, offerIdent));
			statEvent.customFields.Add(new EventField("is_available", EventFieldType.ui8, (!isAvailable) ? 0 : 1));
			statEvent.customFields.Add(new EventField("step", EventFieldType.gd, step));
			statEvent.customFields.Add(new EventField("category", EventFieldType.gd, "offer"));
			if (timeOnScreen.HasValue)
			{
				statEvent.customFields.Add(new EventField("time_on_screen", EventFieldType.ui16, timeOnScreen.Value));
			}
			_stat.instance.sendEvent(statEvent, new StatFieldsName.FieldGroups[1]);
		}
	}
}
