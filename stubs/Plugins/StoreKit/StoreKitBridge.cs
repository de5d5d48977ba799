// Plug-in stand-in (stubs/Plugins/StoreKit): the native store bridge (StoreKit / Google Play billing)
// and its product record. A billing stand-in: it sells the products of its catalogue (products.json,
// built into the program) at their prices, and every purchase fails as cancelled, unless a test sets
// the hooks below; nothing in the program sets them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
            var products = testProducts.Concat(catalogue()).Where(product => Array.IndexOf(productIds, product.productId) >= 0).ToList();
            onDone(products);
        }

        /// <summary>The catalogue's products as the store reports them: the price in millionths, shown with its currency.</summary>
        private static IEnumerable<StoreProduct> catalogue() {
            using var file = typeof(StoreKitBridge).Assembly.GetManifestResourceStream("StoreKit.products.json");
            var products = System.Text.Json.JsonSerializer.Deserialize<List<StoreProduct>>(file, new System.Text.Json.JsonSerializerOptions { IncludeFields = true });
            return products.Select(product => {
                product.androidPrice = (long)product.price;
                product.formatedPrice = string.Format(CultureInfo.InvariantCulture, "{0:0.00} {1}", product.price / 1000000f, product.currency);
                return product;
            });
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
