/*
 * Looks up the first product in the auto-battle store category and offers it in a warning window.
 * When the player's premium currency covers the product's premium price, the window is a buy
 * dialog with a price and OK/Cancel buttons. Otherwise it is the plain no-auto-battle-points
 * warning. The store model created here serves both the product lookup and the purchase, and is
 * disposed when the buy dialog closes.
 */
using Data;
using Game;
using GameGUI;
using GameGUI.Windows;
using Game.Store;
using Core;

/// <summary>
/// Autobattle buy helper.
/// </summary>
public static class AutobattleBuyHelper
{
    /// <summary>
    /// Show autobattle buy dialog.
    /// </summary>
    public static void showDialog()
    {
        var vm = IoCHelper.instantiate<StoreScreenModel>();
        var localization = TheGame.ioc.getClass<ILocalization>();
        var playerState = TheGame.ioc.getClass<IPlayerState>();

        vm.getStoreItems(ProductCategory.auto_battle, products => {
            ProductWrapper autobattleProduct = default(ProductWrapper);
            if (products != null && products.Count > 0)
            {
                autobattleProduct = products[0];
            }

            if (playerState.state.wealth.premium >= autobattleProduct.price.premium)
            {
                var dialog = SimpleWarningWindow.show(
                        SimpleWarningWindow.ResourceType.NoAutoBattlePoints,
                        new MessageBoxWindow.Params()
                        {
                            buttonType = MessageBoxWindow.ButtonsType.OkCancel,
                            price = autobattleProduct.pack.price,
                            descriptionLocale = "dialog/message/description/buy_autobattle_tickets",
                            payButtonLocale = "dialog/general/button/buy"
                        });

                // The localized description is treated as a format string, and its first
                // placeholder receives the pack's auto-battle point count.
                dialog.descriptionLabel.text = string.Format(dialog.descriptionLabel.text,
                                                             autobattleProduct.pack.items.autobattle_points);

                dialog.onOk += () => vm.purchase(autobattleProduct, null);
                // The purchase runs through the store model, so the model is released only once
                // the dialog closes rather than at the end of this callback.
                dialog.onClosed += _ => vm.Dispose();
            }
            else
            {
                SimpleWarningWindow.show(SimpleWarningWindow.ResourceType.NoAutoBattlePoints);
            }
        }, null);
    }
}
