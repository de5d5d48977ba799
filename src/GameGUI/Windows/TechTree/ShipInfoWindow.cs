/*
 * Shows the ship's name in an editable field, lets the player rename the ship, and opens the ship
 * store. Awake wires the close, buy and text-change handlers. Each frame, Update polls the
 * on-screen keyboard and raises tryChangeName once an edit is confirmed. If the field has lost
 * focus while holding other text, Update restores the stored _shipName. changeShipName sets that
 * stored name, which is what Update compares the field against.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameGUI.Windows.Chat;
using Game.Store;
using GameGUI.Notification;

namespace GameGUI.Windows.TechTree
{
	public class ShipInfoWindow : GameplayWindow
	{
		/// <summary>
		/// The ship id fills this key in changeShipName; the localized text, or the key itself when
		/// there is none, becomes the shown name.
		/// </summary>
		public const string ShipNameLoc = "dialog/shop/item/{0}/name";
		public const int centerScreen = -470;

		#region MonoBehaviours

		[SerializeField]
		private Button _buyAnotherShip;

		[SerializeField]
		private CustomInputField _newShipNameField;

		[SerializeField]
		private GameObject _shipNameEfitIcon;

		[SerializeField]
		private Currency _currency;
		#endregion

		private LazyInjection<Data.ILocalization> _localization = new LazyInjection<Data.ILocalization>();

		private bool btnClose = false;

		public event System.Action onCloseButton;

		private string _shipName;

		public event System.Action<string> tryChangeName;

		private TouchScreenKeyboard _keyboard;

		public override UIMode uiMode { get { return UIMode.Ship; } }

		protected override void Awake()
		{
			base.Awake();
			_closeButton.onClick.RemoveAllListeners();
			// RemoveAllListeners first, so only this handler runs: it raises onCloseButton, then
			// clears pending ShipUpgrade notifications.
			_closeButton.onClick.AddListener(() =>
			{
				onCloseButton();
				TheGame.ioc.getClass<IGUINotificationAggregator>().removeNotifications(NotificationType.ShipUpgrade);
			});

			_buyAnotherShip.onClick.RemoveAllListeners ();
			_buyAnotherShip.onClick.AddListener (openShop);
			// Every text change re-fetches the keyboard tied to the field, so Update always polls
			// the current one.
			_newShipNameField.onValueChanged.AddListener(getKeyboard);
		}

		public void Update()
		{
			// A rename is raised only when the keyboard finished without cancel, its text is
			// non-empty, the field is still focused, the field differs from the stored name, and a
			// stored name exists.
			if (_keyboard != null && _keyboard.done && !_keyboard.wasCanceled
				&& !String.IsNullOrEmpty(_keyboard.text) && _newShipNameField.isFocused
				&& _shipName != _newShipNameField.text && !String.IsNullOrEmpty(_shipName))
			{

				if (tryChangeName != null)
					tryChangeName(_newShipNameField.text);
			}
			else if (!_newShipNameField.isFocused && _shipName != _newShipNameField.text)
			{
				// The field is unfocused but holds other text, so the stored name is written back.
				_newShipNameField.text = _shipName;
			}
		}

		/// <summary>
		/// Locking disables the name field and hides the edit icon and the currency display;
		/// unlocking reverses all three.
		/// </summary>
		public void setLocked(bool isLocked)
		{
		_newShipNameField.interactable = !isLocked;
		_shipNameEfitIcon.SetActive(!isLocked);
		_currency.gameObject.SetActive(!isLocked);
		}

		/// <summary>
		/// With isLoc true, name is treated as an item id, e.g. "abc" becomes the key
		/// "dialog/shop/item/abc/name" and is localized; with false, name is shown as given.
		/// </summary>
		public void changeShipName(string name, bool isLoc = true)
		{
			_shipName = name;
			if (isLoc)
			{
				var shipNameLoc = String.Format(ShipNameLoc, name);
				_shipName = _localization.instance.localizedOrKey(shipNameLoc);
			}
			_newShipNameField.text = _shipName;
		}

		public void changeShopVisible(bool isVisible)
		{
			_buyAnotherShip.gameObject.SetActive(isVisible);
		}

		private void openShop()
		{
			StoreHelper.showStore(ProductCategory.ship);
		}

		private void getKeyboard(string text)
		{
			_keyboard = _newShipNameField.getkeyBoard();
		}
	}
}
