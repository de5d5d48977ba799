/*
 * Displays a timed shop offer with a title, discount, picture with its bundled effect, a countdown
 * to the offer's end and two reward panels, and sets the buy button's price. show fills all of
 * these from the offer data, and the timer callback closes the window when the countdown runs out.
 * If the buy button ends up with neither a money string nor a required recompense, the button area
 * is locked with an unavailable label; otherwise it is unlocked.
 */
using System;

namespace GameGUI {
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    using Game.Auxiliary;
    using GameGUI.Other;

    using Platform;

    public class OfferWindow : GUIDialog, ILockableView {
        [SerializeField]
        private Image _contentBack;
        [SerializeField]
        private Image _contentGlow;
        [SerializeField]
        private Image _backImage;
        [SerializeField]
        private Image _itemImage;
        [SerializeField]
        private TextMeshProUGUI _title;
        [SerializeField]
        private Text _discount;
        [SerializeField]
        private Text _duration;
        [SerializeField]
        private RewardPanel _primaryInventory;
        [SerializeField]
        private RewardPanel _inventory;
        [SerializeField]
        private PayElement _buyButton;
        private readonly LazyInjection<IGUITimer> _guiTimer = new LazyInjection<IGUITimer>();
        private readonly LazyInjection<Data.ILocalization> _localization = new LazyInjection<Data.ILocalization>();
        private readonly LazyInjection<IResourceManager> _resourceManager = new LazyInjection<IResourceManager>();
        private const int BoosterCenterCorrection = -40;

        public bool isLocked { get; private set; }
        public PayElement buyButton { get { return _buyButton; } }
        public LockableContainer locker { get; private set; }

        protected override void Awake() {
            base.Awake();
            _contentBack.color = GUIConstant.settings.miscellaniosColors.offerContentBackColor;
            _contentGlow.color = GUIUtils.hexToColor("00C1FFFF");
            // Instantiate gives this image its own copy of the material, so later changes to that
            // material affect only this image.
            _backImage.material = Instantiate(_backImage.material);
            _backImage.channelize(2);
            _backImage.color = GUIUtils.hexToColor("00ADDB28");
        }

        public void show(bool isModal, Data.GameObjects.OfferData offerData, string formatedPrice, string beforeDiscountFormatedPrice = null) {
            show(isModal);
            _duration.color = GUIConstant.ColorAttention;
            _title.text = _localization.instance.localizedOrKey(offerData.client.title_loc);
            _discount.text = $"{offerData.client.discount_rate}% OFF!";
            _itemImage.sprite = _resourceManager.instance.getBundledSprite("Offers", offerData.client.picture);
            _resourceManager.instance.applyBundledEffect(_itemImage.transform, "Offers/Effects", offerData.client.picture);
            _guiTimer.instance.createUpdateTimer(GUITimerSettings.fromStop(_duration, offerData.ends_at)
                .apply(Common.TimeFormatter.formatTimeLong, () => { close(true, true); }));

            // A non-empty pre-discount price switches the button to a discounted display that
            // shows both prices.
            if(String.IsNullOrEmpty(beforeDiscountFormatedPrice)) {
                _buyButton.requiredMoney = formatedPrice;
            } else {
                _buyButton.setDiscountPrice(formatedPrice, beforeDiscountFormatedPrice);
            }

            // Both panels get the same rewards and the same per-item resize; only the primary
            // panel is filled without loot.
            _primaryInventory.setRewardsWithoutLoot(offerData.rewards, item => { setParametersRewardItemsOffer(item); });
            _inventory.setRewards(offerData.rewards, item => { setParametersRewardItemsOffer(item); });

            // Runs after the price is set, so an empty formatedPrice with no required recompense
            // locks the button.
            if(String.IsNullOrEmpty(buyButton.requiredMoney) && buyButton.required == null)
                lockMe(_localization.instance.localizedOrKey("dialog/general/button/unavailable"),
                    GameGUI.LockReason.Error);
            else {
                unlockMe();
            }
        }

        /// <summary>
        /// Resizes each reward image by a factor from GUIConstant.BoosterScale, keyed by gold,
        /// premium or the item id; premium items also get a gold pack sprite. Example: a scale of
        /// 1.5 turns a 100 by 80 image into 150 by 120.
        /// </summary>
        private void setParametersRewardItemsOffer(RewardItem item) {
            var scale = 1.0f;
            if(item.type == Recompense.gold) {
                scale = GUIConstant.BoosterScale["gold"];
            } else if(item.type == Recompense.premium) {
                item.image.sprite = _resourceManager.instance.getBundledSprite("Shop", "gold_pack_1");
                scale = GUIConstant.BoosterScale["premium"];
            } else {
                scale = GUIConstant.BoosterScale[item.ItemId];
            }
            item.imageRect.setSize(item.imageRect.rect.size * scale);
        }

        /// <summary>
        /// Creates the locker on first use and reuses it afterwards; the lock overlay is placed on
        /// the buy button's parent.
        /// </summary>
        public void lockMe(string lockedText, GameGUI.LockReason reason) {
            locker = locker ?? new LockableContainer();
            locker.init(null, buyButton.gameObject);
            locker.lockMe(this, buyButton.transform.parent, lockedText, reason: reason);
            isLocked = true;
        }

        public void unlockMe() {
            locker.unlockNotNull();
            isLocked = false;
        }
    }
}
