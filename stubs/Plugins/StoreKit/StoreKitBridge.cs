// Plug-in stand-in (stubs/Plugins/StoreKit): the native store bridge (StoreKit / Google Play billing)
// and its product record. A billing stand-in: it knows no products and every purchase fails as
// cancelled, unless a test sets the hooks below; nothing in the program sets them.
using System;
using System.Collections.Generic;
using Plugins.StoreCommon;

namespace Plugins.StoreCommon {
    /// <summary>A product as the store reports it.</summary>
    public struct StoreProduct {
        public string productId;
        public string title;
        public float price;
        public string currency;
        public string formatedPrice;
        /// <summary>The store's own product type.</summary>
        public string product;
        public int priceTier;
        /// <summary>Google Play's price in millionths of the currency.</summary>
        public long androidPrice;
    }
}

namespace Plugins.StoreKitPlugin {
    public static class StoreKitBridge {
        public const string CancelledError = "cancelled";

        /// <summary>Test hooks: the products the store offers, and whether a purchase goes through.</summary>
        public static readonly List<StoreProduct> testProducts = new List<StoreProduct>();
        public static bool testPurchasesSucceed;

        /// <summary>(transactionId, productId, receipt)</summary>
        public static event Action<string, string, string> onPurchased;
        /// <summary>(transactionId, productId, error)</summary>
        public static event Action<string, string, string> onError;

        private static int _lastTransaction;

        public static void init(string publicKey) {
        }

        public static bool isAvailable() {
            return true;
        }

        public static bool isSandbox() {
            return false;
        }

        public static void validateProductIdentifiers(string[] productIds, Action<IList<StoreProduct>> onDone, Action<string> onFail) {
            var products = testProducts.FindAll(product => Array.IndexOf(productIds, product.productId) >= 0);
            onDone(products);
        }

        public static void purchaseProduct(string productId, string payload) {
            if (!testPurchasesSucceed) {
                onError?.Invoke(null, productId, CancelledError);
                return;
            }
            string transactionId = (++_lastTransaction).ToString();
            onPurchased?.Invoke(transactionId, productId, payload);
        }

        public static void finishTransaction(string transactionId, string productId) {
        }

        /// <summary>Nothing was bought, so no transaction is left unfinished.</summary>
        public static void triggerUnfinishedTransactions() {
        }
    }
}
