/*
 * Static entry points that open, refresh and reuse store windows. Each fetch goes through a
 * StoreScreenModel's getStoreItems, whose success callback hands the products to a ShopWindow and
 * whose failure callback shows a store-unavailable message with a button that opens a help page.
 * showStore ties a fresh model's lifetime to the window it opens, while tryToReopenWindow reuses
 * the model of the shop window already on top.
 */
using System;
using Core;
using Game.Auxiliary;
using GameGUI;
using GameGUI.Windows;
using UnityEngine;

namespace Game.Store {
    public static class StoreHelper {
        public static void showAnyCategoryStore() {
            var guiManager = TheGame.ioc.getClass<IGUIManager>();
            var window = guiManager.loadWindow<ShopCategoriesWindow>();
            window.show();
        }

        /// <summary>
        /// Creates a fresh model just for the cash-back claim; onDone receives its result.
        /// </summary>
        public static void claimCash(Action<RecompenseHelper> onDone) {
            var storeModel = IoCHelper.instantiate<StoreScreenModel>();
            storeModel.claimCashBack(onDone);
        }

        /// <summary>
        /// Returns end minus the current server time, in the same units as nowTimestamp; end 1000
        /// and now 940 give 60, and an end already past gives a negative value.
        /// </summary>
        public static long getTimer(long end) {
            var serverTime = TheGame.ioc.getClass<Server.IServerTime>();
            var now = serverTime.nowTimestamp;
            var timer = end - now;
            return timer;
        }

        /// <summary>
        /// Help page opened by the more-info button of the failure message.
        /// </summary>
        private const string StoreProblemURL = "https://support.google.com/googleplay/answer/2651410";

        /// <summary>
        /// On success the window is loaded and given the model and items before show(category),
        /// since show reads items; initWindow runs after show. The model is disposed when the
        /// window closes, or right away if the fetch fails.
        /// </summary>
        public static void showStore(ProductCategory category, System.Action<ShopWindow> initWindow = null) {
            var guiManager = TheGame.ioc.getClass<IGUIManager>();
            var storeModel = IoCHelper.instantiate<StoreScreenModel>();
            storeModel.getStoreItems(category,
                                     items => {
                                         var window = guiManager.loadWindow<ShopWindow>();
                                         window.onClosed += _ => storeModel.Dispose();
                                         window.model = storeModel;
                                         window.items = items;
                                         window.show(category);

                                         if (initWindow != null) {
                                             initWindow(window);
                                         }
                                     }, () => {
                                         // The more-info button opens the help page; the other
                                         // button does nothing.
                                         MessageBoxWindow.showMessage("error/google_play_unavailable",
                                                                      "dialog/button/more_info",
                                                                      () => Application.OpenURL(StoreProblemURL),
                                                                      () => { }, false);
                                         storeModel.Dispose();
                                     });
        }

        /// <summary>
        /// Refetches products for the window's current category with a new model, then replaces the
        /// window's items and redraws through updateContent.
        /// </summary>
        public static void updateStoreContent(ShopWindow storeWindow) {
            var storeModel = IoCHelper.instantiate<StoreScreenModel>();
            storeModel.getStoreItems(storeWindow.category, 
                                     items => { 
                                         storeWindow.items = items;
                                         storeWindow.updateContent();
                                     }, () => {
                                         MessageBoxWindow.showMessage("error/google_play_unavailable",
                                                                      "dialog/button/more_info",
                                                                      () => Application.OpenURL(StoreProblemURL),
                                                                      () => { }, false);
                                         storeModel.Dispose();
                                     });
        }

        /// <summary>
        /// Returns true whenever the current window is a ShopWindow, before its fetch finishes; the
        /// fetch reuses that window's model and, on success, shows the new category in place.
        /// </summary>
        private static bool tryToReopenWindow(ProductCategory category, System.Action<ShopWindow> initWindow = null) {
            var guiManager = TheGame.ioc.getClass<IGUIManager>();
            ShopWindow currentWindow = guiManager.currentWindow as ShopWindow;
            if (currentWindow != null) {

                var storeModel = currentWindow.model;
                storeModel.getStoreItems(category,
                                         items => {
                                             currentWindow.items = items;
                                             currentWindow.show(category);

                                             if (initWindow != null) {
                                                 initWindow(currentWindow);
                                             }
                                         },
                                         () => {
                                             // On failure the window is closed at once, without
                                             // animation, before the message appears.
                                             currentWindow.close(force: true, withAnimation: false);

                                             MessageBoxWindow.showMessage("error/google_play_unavailable",
                                                                          "dialog/button/more_info",
                                                                          () => Application.OpenURL(StoreProblemURL),
                                                                          () => { }, false);
                                         });
                return true;
            } else {
                return false;
            }
        }
        
    }
}
