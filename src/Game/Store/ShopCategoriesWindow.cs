/*
 * Opens the shop on a chosen category and lets the player claim cash back. Awake wires six
 * category buttons through bind, each closing this dialog before StoreHelper shows the store on
 * that category. The cash back button claims through StoreHelper, and its reward callback hides
 * the button and plays the reward from the button's position. show decides each time whether that
 * button appears, using a store model made for the check and disposed right after.
 */
using GameGUI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Store {
    /// <summary>
    /// Store entrance: one button a product category, each opening the shop on it, and the cash
    /// back that can be claimed when its quest is done.
    /// </summary>
    public class ShopCategoriesWindow : GUIDialog {
        [SerializeField] private Button _premium;
        [SerializeField] private Button _gold;
        [SerializeField] private Button _heroes;
        [SerializeField] private Button _ship;
        [SerializeField] private Button _techPoints;
        [SerializeField] private Button _clan;
        [SerializeField] private Button _cashBack;

        protected override void Awake() {
            base.Awake();
            bind(_premium, ProductCategory.premium);
            bind(_gold, ProductCategory.gold);
            bind(_heroes, ProductCategory.heroes);
            bind(_ship, ProductCategory.ship);
            bind(_techPoints, ProductCategory.tech_points);
            bind(_clan, ProductCategory.clan);
            _cashBack.onClick.AddListener(() => StoreHelper.claimCash(reward => {
                _cashBack.gameObject.SetActive(false);
                RewardBlender.load().showUI(_cashBack.transform.position, reward);
            }));
        }

        public override void show() {
            var model = Core.IoCHelper.instantiate<StoreScreenModel>();
            // Only the Available status shows the button; any other status hides it.
            _cashBack.gameObject.SetActive(model.getCashBackStatus() == ShopCategoryStatus.Available);
            model.Dispose();
            base.show();
        }

        private void bind(Button button, ProductCategory category) {
            button.onClick.AddListener(() => {
                close(true);
                StoreHelper.showStore(category);
            });
        }
    }
}
