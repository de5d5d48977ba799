/*
 * Shows a subscription's localized name and description with a price the caller has already
 * formatted. The buy press closes the window first and then raises onBuyClick. Each text is looked
 * up under the subscription path by id, and the lookup falls back to the key.
 */
using System;
using Data;
using GameGUI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Store {
    /// <summary>
    /// Terms of a subscription with its price and the buy button.
    /// </summary>
    public class SubscriptionWindow : GUIDialog {
        private const string LocPathBase = "dialog/shop/item/subscription";

        [SerializeField] private Text _title;
        [SerializeField] private Text _description;
        [SerializeField] private Text _price;
        [SerializeField] private Button _buyButton;

        private readonly LazyInjection<ILocalization> _localization = new LazyInjection<ILocalization>();

        public event Action onBuyClick;

        protected override void Awake() {
            base.Awake();
            _buyButton.onClick.AddListener(() => {
                close(true);
                // Subscribers are optional; with none, the press only closes the window.
                if (onBuyClick != null) {
                    onBuyClick();
                }
            });
        }

        public void show(string subscriptionId, string formatedPrice) {
            _title.text = _localization.instance.localizedOrKey(LocPathBase, subscriptionId, "name");
            _description.text = _localization.instance.localizedOrKey(LocPathBase, subscriptionId, "description");
            // The price string is shown exactly as given.
            _price.text = formatedPrice;
            show();
        }
    }
}
